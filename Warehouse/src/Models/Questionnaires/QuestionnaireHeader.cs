/*
 * Defines a Realm-persisted questionnaire header, keyed by Id, with code, description, sort order
 * and line count. It carries the same Modified, SyncId and ServerEntryNo fields as the other sync
 * models.
 */
using Realms;
using Warehouse.Services.Sync;

namespace Warehouse.Models.Questionnaires
{
    public class QuestionnaireHeader : RealmObject, ISyncLocalModel
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public int Sorting { get; set; } = 0;
        public int LineCount { get; set; } = 0;
        public bool Modified { get; set; } = false;
        public string SyncId { get; set; }
        public int ServerEntryNo { get; set; } = 0;
    }
}
