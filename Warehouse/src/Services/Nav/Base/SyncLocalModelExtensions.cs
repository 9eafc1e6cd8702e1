/*
 * Copies property values from a server model onto a local model by reflection, matching properties
 * by name. A readable source property is copied only when the target property exists, is writable,
 * and has a non-private, non-static setter; DateTime values and date strings are converted to
 * DateTimeOffset on the way. Properties without a counterpart or with an incompatible type are
 * skipped silently, and a null source leaves the target unchanged.
 */
using System;
using System.Reflection;
using Realms;
using Warehouse.Services.Sync;

namespace Warehouse.Services.Nav.Base
{
    public static class SyncLocalModelExtensions
    {
        public static void UpdateFromNavObject(this ISyncLocalModel me, ISyncNavModel nvobject)
        {
            if (nvobject == null)
            {
                return;
            }
            var targetType = me.GetType();
            foreach (var pSource in nvobject.GetType().GetProperties())
            {
                if (!pSource.CanRead) continue;

                var pDest = targetType.GetProperty(pSource.Name);
                if (pDest == null) continue;
                if (!pDest.CanWrite) continue;
                // CanWrite is true even for a private setter, so private setters need this
                // separate check.
                if (pDest.GetSetMethod(true) != null && pDest.GetSetMethod(true).IsPrivate) continue;
                if ((pDest.GetSetMethod().Attributes & MethodAttributes.Static) != 0) continue;

                var type = pSource.PropertyType;
                var destType = pDest.PropertyType;
                // A DateTime copied into DateTimeOffset counts as no value when it is before year
                // 1753. In that case a nullable target becomes null and a non-nullable target
                // keeps its value. Later values are labelled UTC and get a zero offset. A DateTime
                // going to any other type falls through to the general check.
                if (type == typeof(DateTime))
                {
                    if (destType == typeof(DateTimeOffset) ||
                        destType == typeof(DateTimeOffset?))
                    {
                        var dt = pSource.GetValue(nvobject, null) as DateTime?;
                        if (!dt.HasValue || dt.Value.Year < 1753)
                        {
                            if (destType == typeof(DateTimeOffset?))
                            {
                                pDest.SetValue(me, null);
                            }
                        }
                        else
                        {
                            var dtsecond = (DateTimeOffset)DateTime.SpecifyKind(dt.Value, DateTimeKind.Utc);
                            pDest.SetValue(me, dtsecond);
                        }
                        continue;
                    }
                }

                // The text goes through ParseNavDate, so empty markers and unparseable strings
                // become null.
                if (type == typeof(string) && destType == typeof(DateTimeOffset?))
                {
                    var strDate = (string)pSource.GetValue(nvobject, null);
                    pDest.SetValue(me, NavTypeHelper.ParseNavDate(strDate));
                    continue;
                }
                // Values are copied as they are and never converted: an int source with a decimal
                // target is skipped.
                if (!destType.IsAssignableFrom(type))
                {
                    continue;
                }
                pDest.SetValue(me, pSource.GetValue(nvobject, null), null);
            }
        }
    }
}
