using System;
using System.Linq;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.Questionnaires;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>
    /// QuestionnaireHelper on the app's store: answers of a document and of a line, and the questionnaire status the
    /// document and line helpers work out from its required questions and answers.
    /// </summary>
    public class QuestionnaireTests
    {
        private readonly Realm _realm;
        private readonly QuestionnaireHelper _helper;
        private readonly ReceiptHeader _doc;
        private readonly ReceiptLine _line;

        public QuestionnaireTests()
        {
            // Deleting before opening means no answers or statuses are left over from an earlier
            // test.
            Realm.DeleteRealm(App.RealmConfig);
            _realm = Realm.GetInstance(App.RealmConfig);
            _doc = new ReceiptHeader { Id = "RE9", No = "RE9", LocationCode = "MAIN", IntDocType = (int)WarehouseDocType.Receipt, QuestionnaireCode = "QC" };
            // The line's lot L1 is what the tracking-scope question at 20000 follows; the status
            // tests change this object in place.
            _line = new ReceiptLine { Id = "RE9:10000", No = "RE9", LineNo = 10000, LocationCode = "MAIN", IntDocType = (int)WarehouseDocType.Receipt, QuestionnaireCode = "QC", LotNo = "L1" };
            _realm.Write(() =>
            {
                // Added out of order: the helper orders the questions by line no.
                _realm.Add(new QuestionnaireLine { Id = "QC:20000", QuestionnaireCode = "QC", LineNo = 20000, IntQuestionType = (int)QuestionType.Text, IntQuestionScope = (int)QuestionScope.Tracking });
                _realm.Add(new QuestionnaireLine { Id = "QC:10000", QuestionnaireCode = "QC", LineNo = 10000, IntQuestionType = (int)QuestionType.Boolean, Required = true });
                _realm.Add(_doc);
                _realm.Add(_line);
            });
            _helper = new QuestionnaireHelper();
        }

        private QuestionnaireAnswer Answer(string questionId, int lineNo, string lot = "", string docNo = "RE9", bool modified = false)
        {
            // Every stored answer is a yes with value 1, and its type matches the question's type.
            var answer = new QuestionnaireAnswer
            {
                Id = Guid.NewGuid().ToString(), QuestionnaireCode = "QC", QuestionnaireLineId = questionId, IntDocType = (int)WarehouseDocType.Receipt,
                DocumentNo = docNo, DocumentLineNo = lineNo, LocationCode = "MAIN", LotNo = lot, SerialNo = "", Answer = "True", NumericValue = 1,
                IntQuestionType = questionId == "QC:10000" ? (int)QuestionType.Boolean : (int)QuestionType.Text, Modified = modified
            };
            // The answer is written at once, so the helper's queries already find it.
            _realm.Write(() => _realm.Add(answer));
            return answer;
        }

        [Fact]
        public void DocumentAnswersAreFoundOrCreated()
        {
            // Line no. 0 marks an answer to the document, not to a line.
            var stored = Answer("QC:20000", 0);
            Answer("QC:10000", 10000);
            // RE8's answer to the same question must not be picked up for RE9.
            Answer("QC:10000", 0, docNo: "RE8");

            var answers = _helper.GetQuestionAnswerViewModels("QC", _doc);

            Assert.Equal(new[] { 10000, 20000 }, answers.Select(a => a.Question.LineNo));
            var created = answers[0].Answer;
            // The required question has no document answer, so a new unmanaged answer is built
            // from the header's keys with line no. 0; it is not stored yet.
            Assert.False(created.IsManaged);
            Assert.Equal(("QC:10000", "RE9", 0, "MAIN", (int)WarehouseDocType.Receipt), (created.QuestionnaireLineId, created.DocumentNo,
                created.DocumentLineNo, created.LocationCode, created.IntDocType));
            // The stored answer is returned as the very same object, so changes through the view
            // model reach the stored row.
            Assert.Same(stored, answers[1].Answer);
        }

        [Fact]
        public void LineAnswersFollowTheLinesLot()
        {
            Answer("QC:20000", 10000, lot: "L2");
            var own = Answer("QC:20000", 10000, lot: "L1");

            var answers = _helper.GetQuestionAnswerViewModels("QC", _doc, _line);

            // The required yes/no has no tracking scope, so the line gets a new answer with an
            // empty lot; only the tracking question follows lot L1 and passes over L2.
            Assert.Equal(("", 10000), (answers[0].Answer.LotNo, answers[0].Answer.DocumentLineNo));
            Assert.Same(own, answers[1].Answer);
            _realm.Write(() => _line.LotNo = "");
            // Once the line has no lot, the tracking question is left out and only the required
            // one remains.
            Assert.Equal("QC:10000", Assert.Single(_helper.GetQuestionAnswerViewModels("QC", _doc, _line)).Question.Id);
        }

        [Fact]
        public void AnswerIsStoredOnItsFirstValueAndDrivesTheDocumentsStatus()
        {
            // No answers are stored, so the required question leaves the document pending.
            _doc.UpdateQuestionnaireStatus();
            Assert.Equal(QuestionnaireStatus.RequiredPending, _doc.QuestionnaireStatus);

            var question = _helper.GetQuestionAnswerViewModels("QC", _doc)[0];
            // Setting the first value stores the new answer in the Realm, marks the answer and the
            // document as modified and recomputes the document's status.
            question.BooleanValue = true;

            Assert.Same(question.Answer, _realm.Find<QuestionnaireAnswer>(question.Answer.Id));
            Assert.True(question.Answer.Modified && _doc.Modified);
            Assert.Equal(QuestionnaireStatus.Ok, _doc.QuestionnaireStatus);
            question.BooleanValue = false;      // a required yes/no answered no counts as unanswered
            Assert.Equal(QuestionnaireStatus.RequiredPending, _doc.QuestionnaireStatus);
        }

        [Fact]
        public void PendingLineHoldsTheDocumentBackUntilAnswered()
        {
            Answer("QC:10000", 0);
            // The document's own required answer is stored, but the modified line has none yet.
            _realm.Write(() => _line.Modified = true);

            _line.UpdateQuestionnaireStatus();
            Assert.Equal(QuestionnaireStatus.RequiredPending, _line.QuestionnaireStatus);
            // The line's pending answer holds the document at RelatedRequiredPending, even though
            // its own answer is complete.
            Assert.Equal(QuestionnaireStatus.RelatedRequiredPending, _doc.QuestionnaireStatus);

            Answer("QC:10000", 10000);
            _line.UpdateQuestionnaireStatus();
            Assert.Equal(QuestionnaireStatus.Ok, _line.QuestionnaireStatus);
            Assert.Equal(QuestionnaireStatus.Ok, _doc.QuestionnaireStatus);
        }

        [Fact]
        public void ModifiedAnswersOfTheDocumentAndItsLinesComeInLineOrder()
        {
            Answer("QC:10000", 20000, modified: true);
            Answer("QC:10000", 0, modified: true);
            Answer("QC:20000", 10000);
            Answer("QC:10000", 0, docNo: "RE8", modified: true);

            // Only the modified answers of RE9 are returned, ordered by line no. (0, then 20000);
            // the unmodified one and RE8's are left out.
            Assert.Equal(new[] { 0, 20000 }, _helper.GetModifiedQuestionnaireAnswers(_doc).Select(a => a.DocumentLineNo));
        }

        [Fact]
        public void TrackingAnswersOfLotsNoLongerOnTheLineAreDeleted()
        {
            // The subline is not stored; it is passed in only to give its lot L2.
            var subline = new ReceiptLine { Id = "RE9:10000:1", No = "RE9", LineNo = 10000, LocationCode = "MAIN", LotNo = "L2", ParentLineId = _line.Id };
            foreach (var lot in new[] { "", "L1", "L2", "L3" })
                Answer("QC:20000", 10000, lot: lot);

            _helper.DeleteOrphanAnswers(_line, new[] { subline });

            // Tracking answers are kept for the empty lot, the line's L1 and the subline's L2; the
            // answer for L3 is deleted.
            Assert.Equal(new[] { "", "L1", "L2" }, _realm.All<QuestionnaireAnswer>().ToList().Select(a => a.LotNo).OrderBy(l => l));
        }
    }
}
