using System;
using System.Collections.Generic;
using System.Linq;
using Realms;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.Questionnaires;
using Warehouse.ViewModels.Questionnaires;

namespace Warehouse.Helpers
{
    /// <summary>
    /// Reads questionnaires and their answers. An answer belongs to a document (line no 0) or to
    /// a document line; answers to tracking-scope questions also carry the line's lot and serial
    /// no, the others carry empty ones.
    /// </summary>
    public class QuestionnaireHelper
    {
        readonly Realm _realm = Realm.GetInstance(App.RealmConfig);

        public QuestionnaireHeader GetHeader(string questionnaireCode)
        {
            return _realm.All<QuestionnaireHeader>().FirstOrDefault(qh => qh.Code == questionnaireCode);
        }

        /// <summary>
        /// The questions in line no order.
        /// </summary>
        public List<QuestionnaireLine> GetQuestionnaireLines(string questionnaireCode)
        {
            if (string.IsNullOrEmpty(questionnaireCode))
                return new List<QuestionnaireLine>();

            return _realm.All<QuestionnaireLine>().Where(ql => ql.QuestionnaireCode == questionnaireCode).ToList()
                .OrderBy(ql => ql.LineNo).ToList();
        }

        /// <summary>
        /// One view model per question, each with its stored answer or, when there is none yet, a
        /// new answer that the view model adds to the store on its first valid value.
        /// Tracking-scope questions are left out for a line without tracking.
        /// </summary>
        public List<QuestionAnswerViewModel> GetQuestionAnswerViewModels(string questionnaireCode, IDocumentHeader doc, IDocumentLine line = null)
        {
            if (doc == null && line == null)
                return new List<QuestionAnswerViewModel>();

            var answers = line != null ? GetQuestionnaireAnswers(line) : GetQuestionnaireAnswers(doc);
            return GetQuestionnaireLines(questionnaireCode)
                .Where(question => line == null || line.HasTracking || question.QuestionScope == QuestionScope.Default)
                .Select(question =>
                {
                    var tracking = line != null && question.QuestionScope == QuestionScope.Tracking;
                    var lotNo = tracking ? line.LotNo ?? "" : "";
                    var serialNo = tracking ? line.SerialNo ?? "" : "";
                    var answer = answers.FirstOrDefault(qa => qa.QuestionnaireLineId == question.Id
                                                             && (qa.LotNo ?? "") == lotNo && (qa.SerialNo ?? "") == serialNo)
                                 ?? new QuestionnaireAnswer
                                 {
                                     Id = Guid.NewGuid().ToString(),
                                     QuestionnaireCode = questionnaireCode,
                                     QuestionnaireLineNo = question.LineNo,
                                     QuestionnaireLineId = question.Id,
                                     Question = question.Caption,
                                     IntQuestionType = question.IntQuestionType,
                                     IntDocType = line?.IntDocType ?? doc.IntDocType,
                                     DocumentNo = line?.No ?? doc.No,
                                     DocumentLineNo = line?.LineNo ?? 0,
                                     LocationCode = line?.LocationCode ?? doc.LocationCode,
                                     LotNo = lotNo,
                                     SerialNo = serialNo
                                 };
                    return new QuestionAnswerViewModel(question, answer, doc, line);
                })
                .ToList();
        }

        public List<QuestionnaireLine> GetRequiredQuestionnaireLines(IDocumentHeader doc)
        {
            return GetQuestionnaireLines(doc?.QuestionnaireCode).Where(ql => ql.Required).ToList();
        }

        /// <summary>
        /// Tracking-scope questions count only for a line with tracking.
        /// </summary>
        public List<QuestionnaireLine> GetRequiredQuestionnaireLines(IDocumentLine line)
        {
            return GetQuestionnaireLines(line?.QuestionnaireCode)
                .Where(ql => ql.Required && (line.HasTracking || ql.QuestionScope == QuestionScope.Default)).ToList();
        }

        /// <summary>
        /// The answers of the document itself, without those of its lines.
        /// </summary>
        public List<QuestionnaireAnswer> GetQuestionnaireAnswers(IDocumentHeader doc)
        {
            return GetDocumentAnswers(doc).Where(qa => qa.DocumentLineNo == 0).ToList();
        }

        /// <summary>
        /// The answers of the line: those without lot and serial no and those with the line's.
        /// </summary>
        public List<QuestionnaireAnswer> GetQuestionnaireAnswers(IDocumentLine line)
        {
            if (line == null)
                return new List<QuestionnaireAnswer>();

            return GetLineAnswers(line).Where(qa => IsUntracked(qa)
                                                    || (qa.LotNo ?? "") == (line.LotNo ?? "") && (qa.SerialNo ?? "") == (line.SerialNo ?? ""))
                .ToList();
        }

        /// <summary>
        /// The unsent answers of the document and of all its lines, ordered by line no. The list is
        /// a copy, so the callers can reset Modified while going through it.
        /// </summary>
        public List<QuestionnaireAnswer> GetModifiedQuestionnaireAnswers(IDocumentHeader doc)
        {
            return GetDocumentAnswers(doc).Where(qa => qa.Modified).OrderBy(qa => qa.DocumentLineNo).ToList();
        }

        /// <summary>
        /// After a subline has been removed, deletes the tracking answers of the line whose lot and
        /// serial no no longer belong to the line or to any of the remaining sublines.
        /// </summary>
        public void DeleteOrphanAnswers(IDocumentLine areAnswerOfScope, IEnumerable<IDocumentLine> pendingQuestionItems)
        {
            if (areAnswerOfScope == null)
                return;

            var items = (pendingQuestionItems ?? Enumerable.Empty<IDocumentLine>()).Append(areAnswerOfScope).ToList();
            var orphans = GetLineAnswers(areAnswerOfScope)
                .Where(qa => !IsUntracked(qa) && !items.Any(item => (item.LotNo ?? "") == (qa.LotNo ?? "") && (item.SerialNo ?? "") == (qa.SerialNo ?? "")))
                .ToList();
            if (orphans.Count == 0)
                return;

            _realm.Write(() =>
            {
                foreach (var orphan in orphans)
                    _realm.Remove(orphan);
            });
        }

        private IEnumerable<QuestionnaireAnswer> GetDocumentAnswers(IDocumentHeader doc)
        {
            if (doc == null)
                return Enumerable.Empty<QuestionnaireAnswer>();

            var docType = doc.IntDocType;
            var docNo = doc.No;
            var locationCode = doc.LocationCode;
            return _realm.All<QuestionnaireAnswer>()
                .Where(qa => qa.IntDocType == docType && qa.DocumentNo == docNo && qa.LocationCode == locationCode)
                .ToList();
        }

        private IEnumerable<QuestionnaireAnswer> GetLineAnswers(IDocumentLine line)
        {
            var docType = line.IntDocType;
            var docNo = line.No;
            var locationCode = line.LocationCode;
            var lineNo = line.LineNo;
            return _realm.All<QuestionnaireAnswer>()
                .Where(qa => qa.IntDocType == docType && qa.DocumentNo == docNo && qa.LocationCode == locationCode && qa.DocumentLineNo == lineNo)
                .ToList();
        }

        private static bool IsUntracked(QuestionnaireAnswer answer) => string.IsNullOrEmpty(answer.LotNo) && string.IsNullOrEmpty(answer.SerialNo);
    }
}
