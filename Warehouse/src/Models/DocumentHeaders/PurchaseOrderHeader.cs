/*
 * Represents a purchase order header as a Realm object that also works as a plain in-memory
 * object. Each stored scalar property reads and writes through Realm's GetValue and SetValue while
 * the instance is managed; otherwise it uses its private backing field and raises PropertyChanged
 * itself. DocType and QuestionnaireStatus are enum views computed from stored ints, and
 * Description falls back to VendorName when no description is stored. Questionnaire status
 * updates, server download and server upload go to a new DocumentHelper typed on this header and
 * PurchaseOrderLine, created for each call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentHeaders
{
    /// <summary>
    /// The interfaces it implements are what the document and sync code see; the members below
    /// serve both the Realm-managed state and the unmanaged state through the same IsManaged
    /// switch.
    /// </summary>
    public class PurchaseOrderHeader : RealmObject, IDocumentHeader, ISyncLocalModel
    {
        /// <summary>
        /// Backing field for Id, used only while the object is unmanaged; once managed, the value
        /// lives in Realm and this field is no longer read.
        /// </summary>
        private string _id;

        /// <summary>
        /// Ключ
        /// </summary>
        [PrimaryKey]
        public string Id
        {
            get
            {
                return IsManaged ? (string) this.GetValue(nameof(Id)) : _id;
            }
            set
            {
                if (IsManaged)
                {
                    // The primary key is written with SetValueUnique instead of SetValue, so Realm
                    // treats it as the unique key rather than an ordinary column.
                    SetValueUnique(nameof(Id), value);
                }
                else
                {
                    _id = value;
                    // Only the unmanaged branch raises PropertyChanged by hand, because a managed
                    // object gets its change notifications from Realm itself. The same split
                    // recurs in every stored property below.
                    RaisePropertyChanged(nameof(Id));
                }
            }
        }

        private string _no;
        public string No
        {
            get
            {
                return IsManaged ? (string)this.GetValue(nameof(No)) : _no;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(No), value);
                }
                else
                {
                    _no = value;
                    RaisePropertyChanged(nameof(No));
                }

            }
        }

        private bool _comment;
        public bool Comment
        {
            get
            {
                return IsManaged ? (bool)this.GetValue(nameof(Comment)) : _comment;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(Comment), value);
                }
                else
                {
                    _comment = value;
                    RaisePropertyChanged(nameof(Comment));
                }

            }
        }

        private string _locationCode;
        public string LocationCode
        {
            get
            {
                return IsManaged ? (string)this.GetValue(nameof(LocationCode)) : _locationCode;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(LocationCode), value);
                }
                else
                {
                    _locationCode = value;
                    RaisePropertyChanged(nameof(LocationCode));
                }
            }
        }

        private string _vendorNo;
        public string VendorNo
        {
            get
            {
                return IsManaged ? (string)this.GetValue(nameof(VendorNo)) : _vendorNo;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(VendorNo), value);
                }
                else
                {
                    _vendorNo = value;
                    RaisePropertyChanged(nameof(VendorNo));
                }

            }
        }

        private string _vendorName;
        public string VendorName
        {
            get
            {
                return IsManaged ? (string)this.GetValue(nameof(VendorName)) : _vendorName;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(VendorName), value);
                }
                else
                {
                    _vendorName = value;
                    RaisePropertyChanged(nameof(VendorName));
                }

            }
        }

        /// <summary>
        /// Stored count; nothing in this class recomputes it from the order's lines, so it holds
        /// whatever value was last written.
        /// </summary>
        private int _lineCount;
        public int LineCount
        {
            get
            {
                return IsManaged ? (int)this.GetValue(nameof(LineCount)) : _lineCount;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(LineCount), value);
                }
                else
                {
                    _lineCount = value;
                    RaisePropertyChanged(nameof(LineCount));
                }
            }
        }

        private bool _modified;
        public bool Modified
        {
            get
            {
                return IsManaged ? (bool)this.GetValue(nameof(Modified)) : _modified;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(Modified), value);
                }
                else
                {
                    _modified = value;
                    RaisePropertyChanged(nameof(Modified));
                }
            }
        }

        private string _syncId;
        public string SyncId
        {
            get
            {
                return IsManaged ? (string)this.GetValue(nameof(SyncId)) : _syncId;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(SyncId), value);
                }
                else
                {
                    _syncId = value;
                    RaisePropertyChanged(nameof(SyncId));
                }
            }
        }

        private string _assignedUserId;
        public string AssignedUserId
        {
            get
            {
                return IsManaged ? (string)this.GetValue(nameof(AssignedUserId)) : _assignedUserId;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(AssignedUserId), value);
                }
                else
                {
                    _assignedUserId = value;
                    RaisePropertyChanged(nameof(AssignedUserId));
                }
        }
        }

        private IList<int> _deletedLines;
        public IList<int> DeletedLines
        {
            get
            {
                // Getter-only list fetched once through GetListValue and cached in the field, so
                // later reads return the same list instance. Unlike the scalar properties, there
                // is no IsManaged branch here.
                return _deletedLines ??= GetListValue<int>(nameof(DeletedLines));
            }
        }

        private IList<int> _deletedLicensePlates;
        public IList<int> DeletedLicensePlates
        {
            get
            {
                return _deletedLicensePlates ??= GetListValue<int>(nameof(DeletedLicensePlates));
            }
        }

        private int _serverEntryNo;
        public int ServerEntryNo
        {
            get
            {
                return IsManaged ? (int)this.GetValue(nameof(ServerEntryNo)) : _serverEntryNo;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(ServerEntryNo), value);
                }
                else
                {
                    _serverEntryNo = value;
                    RaisePropertyChanged(nameof(ServerEntryNo));
                }
            }
        }

        private DateTimeOffset? _assignedOn;
        public DateTimeOffset? AssignedOn
        {
            get
            {
                // Read as a nullable DateTimeOffset, so an assignment time that was never set
                // comes back as null.
                return IsManaged ? (DateTimeOffset?)this.GetValue(nameof(AssignedOn)) : _assignedOn;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(AssignedOn), value);
                }
                else
                {
                    _assignedOn = value;
                    RaisePropertyChanged(nameof(AssignedOn));
                }

            }
        }

        private int _sorting;
        public int Sorting
        {
            get
            {
                return IsManaged ? (int)GetValue(nameof(Sorting)) : _sorting;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(Sorting), value);
                }
                else
                {
                    _sorting = value;
                    RaisePropertyChanged(nameof(Sorting));
                }

            }
        }

        private int _intDocType;
        public int IntDocType
        {
            get
            {
                return IsManaged ? (int)GetValue(nameof(IntDocType)) : _intDocType;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(IntDocType), value);
                }
                else
                {
                    _intDocType = value;
                    RaisePropertyChanged(nameof(IntDocType));
                }
            }
        }

        /// <summary>
        /// A plain cast from the stored int: a number with no matching WarehouseDocType member
        /// still converts without error and yields an undefined enum value.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;

        /// <summary>
        /// This header type never supplies an icon; the getter always returns null.
        /// </summary>
        public string StatusIcon => null;

        private string _questionnaireCode;
        public string QuestionnaireCode
        {
            get
            {
                return IsManaged ? (string)this.GetValue(nameof(QuestionnaireCode)) : _questionnaireCode;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(QuestionnaireCode), value);
                }
                else
                {
                    _questionnaireCode = value;
                    RaisePropertyChanged(nameof(QuestionnaireCode));
                }

            }
        }

        /// <summary>
        /// Enum view over IntQuestionnaireStatus, which holds the actual stored value; this
        /// property has no field or column of its own.
        /// </summary>
        public QuestionnaireStatus QuestionnaireStatus
        {
            get
            {
                // When IsValid is false, the getter returns Unknown instead of reading the stored
                // int.
                return IsValid ? (QuestionnaireStatus)IntQuestionnaireStatus : QuestionnaireStatus.Unknown;
            }
            set
            {
                // Setting the current status again writes nothing and raises nothing. For example,
                // if the stored int already equals (int)value, the setter returns here.
                if (QuestionnaireStatus == value)
                    return;

                // Writing the int goes through that property's managed or unmanaged branch. The
                // QuestionnaireStatus notification below is also raised directly, so it does not
                // depend on the IntQuestionnaireStatus notification.
                IntQuestionnaireStatus = (int)value;
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            }
        }

        private int _intQuestionnaireStatus;
        public int IntQuestionnaireStatus
        {
            get
            {
                return IsManaged ? (int)GetValue(nameof(IntQuestionnaireStatus)) : _intQuestionnaireStatus;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(IntQuestionnaireStatus), value);
                }
                else
                {
                    _intQuestionnaireStatus = value;
                    RaisePropertyChanged(nameof(IntQuestionnaireStatus));
                }
            }
        }

        private bool _dataDownloaded;
        public bool DataDownloaded
        {
            get
            {
                return IsManaged ? (bool)this.GetValue(nameof(DataDownloaded)) : _dataDownloaded;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(DataDownloaded), value);
                }
                else
                {
                    _dataDownloaded = value;
                    RaisePropertyChanged(nameof(DataDownloaded));
                }

            }
        }

        private bool _needsRefresh;
        public bool NeedsRefresh
        {
            get
            {
                return IsManaged ? (bool)this.GetValue(nameof(NeedsRefresh)) : _needsRefresh;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(NeedsRefresh), value);
                }
                else
                {
                    _needsRefresh = value;
                    RaisePropertyChanged(nameof(NeedsRefresh));
                }

            }
        }

        private string _description;
        /// <summary>
        /// Private stored description. Readers use the public Description, which applies the
        /// VendorName fallback on top of this value.
        /// </summary>
        private string Description_
        {
            get
            {
                return IsManaged ? (string)GetValue(nameof(Description_)) : _description;
            }
            set
            {
                if (IsManaged)
                {
                    SetValue(nameof(Description_), value);
                }
                else
                {
                    _description = value;
                    RaisePropertyChanged(nameof(Description_));
                }
            }
        }

        public string Description
        {
            get
            {
                // A null or empty stored description shows the vendor name instead. For example,
                // Description_ = "" and VendorName = "V1" gives "V1"; Description_ = "Urgent"
                // gives "Urgent".
                return !string.IsNullOrEmpty(Description_) ? Description_ : VendorName;
            }
            set
            {
                // Compares against the effective Description, fallback included, and the
                // comparison is ordinal and case-sensitive. So while Description_ is empty,
                // assigning the current VendorName returns here and leaves Description_ empty;
                // assigning the same name in a different case is treated as a change and stores
                // it.
                if (string.Equals(Description, value, StringComparison.Ordinal))
                    return;

                Description_ = value;
                RaisePropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// Creates a fresh helper on each call, so this header keeps no helper state between
        /// operations.
        /// </summary>
        private DocumentHelper<PurchaseOrderHeader, PurchaseOrderLine> GetDocHelper()
        {
            return new DocumentHelper<PurchaseOrderHeader, PurchaseOrderLine>();
        }

        /// <summary>
        /// With onlyIfUnknown true, the work goes to the helper's UpdateUnknownQuestionnaireStatus;
        /// otherwise it goes to UpdateQuestionnaireStatus. The helper receives this header and
        /// decides the status itself.
        /// </summary>
        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var helper = GetDocHelper();
            if (onlyIfUnknown)
                helper.UpdateUnknownQuestionnaireStatus(this);
            else
                helper.UpdateQuestionnaireStatus(this);
        }

        /// <summary>
        /// Passes force through to the helper and returns the helper's result unchanged.
        /// </summary>
        public async Task<bool> DownloadDataFromServer(bool force)
        {
            return await GetDocHelper().DownloadDataFromServer(this, force);
        }

        public async Task<bool> SendChangesToServer()
        {
            // Uploads this header through the helper, passing false for both of SendToServer's
            // flags, and returns the helper's boolean result.
            return await GetDocHelper().SendToServer(this, false, false);
        }

        /// <summary>
        /// QuestionnaireStatus has no storage of its own, so any change notification for
        /// IntQuestionnaireStatus is mirrored to it here. That covers both the unmanaged setter's
        /// RaisePropertyChanged and notifications on a managed object, so bindings to the enum stay
        /// current.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == nameof(IntQuestionnaireStatus))
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            // The base call runs after the mirroring, so the original property's notification is
            // still dispatched as usual.
            base.OnPropertyChanged(propertyName);
        }
    }
}
