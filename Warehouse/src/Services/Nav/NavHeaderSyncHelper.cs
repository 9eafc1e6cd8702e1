using System.Linq;
using System.Threading.Tasks;

using Realms;

using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav
{
    /// <summary>
    /// Syncs document headers (HDR) of one type. A full sync also removes the lines (LN) and
    /// answers of the headers that the server no longer returns.
    /// </summary>
    public class NavHeaderSyncHelper<HDR, LN, NV> : NavSyncHelper<HDR, NV>
        where HDR : RealmObject, IDocumentHeader, new()
        where LN : RealmObject, IDocumentLine, new()
        where NV : class, ISyncNavModel
    {
        /// <summary>
        /// Headers with unsent changes stay, so the work done on them is not lost.
        /// </summary>
        protected override async Task DeleteAllNotInSyncId(string syncId)
            => await Realm.GetInstance(App.RealmConfig).WriteAsync(tmpRealm =>
            {
                var oldHeaders = tmpRealm.All<HDR>().Where(hdr => hdr.SyncId != syncId && !hdr.Modified).ToList();
                foreach (var header in oldHeaders)
                {
                    var no = header.No;
                    var locationCode = header.LocationCode;
                    var docType = header.IntDocType;
                    tmpRealm.RemoveRange(tmpRealm.All<LN>().Where(ln => ln.No == no && ln.LocationCode == locationCode));
                    tmpRealm.RemoveRange(tmpRealm.All<QuestionnaireAnswer>().Where(qa =>
                        qa.IntDocType == docType && qa.DocumentNo == no && qa.LocationCode == locationCode));
                    tmpRealm.Remove(header);
                }
            });
    }
}
