using System;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace SELMELIN.Api.Tests
{
    public class QuestionnairesTests
    {
        private const string Path0 = "/api/v1/questionnaires/";

        /// <summary>A user with one store and an active questionnaire of that store: one section, one question with options Yes (5) and No (0).</summary>
        private static int Questionnaire(User u, out int store, out int question, out int yes)
        {
            store = Api.Id("insert into store(company_id, name) values (@p0, 'S') returning store_id", u.CompanyId);
            Api.Sql("insert into store_person(store_id, person_id) values (@p0, @p1)", store, u.PersonId);
            var q = Api.Id("insert into questionnaire(company_id, name) values (@p0, 'Visit') returning questionnaire_id", u.CompanyId);
            Api.Sql("insert into questionnaire_store values (@p0, @p1)", q, store);
            var section = Api.Id("insert into questionnaire_section(questionnaire_id, title) values (@p0, 'Front') returning section_id", q);
            question = Api.Id("insert into questionnaire_question(section_id, text) values (@p0, 'Clean?') returning question_id", section);
            yes = Api.Id("insert into questionnaire_option(question_id, text, score, sort_order) values (@p0, 'Yes', 5, 1), (@p0, 'No', 0, 2) returning option_id", question);
            return q;
        }

        [Fact]
        public void AvailableQuestionnairesAreTheActiveOnesOfThePersonsStores()
        {
            var u = new User();
            int store, question, yes;
            var q = Questionnaire(u, out store, out question, out yes);
            var inactive = Api.Id("insert into questionnaire(company_id, name, active) values (@p0, 'Old', false) returning questionnaire_id", u.CompanyId);
            Api.Sql("insert into questionnaire_store values (@p0, @p1)", inactive, store);
            var elsewhere = Api.Id("insert into questionnaire(company_id, name) values (@p0, 'Not in my store') returning questionnaire_id", u.CompanyId);

            var list = Api.Get(Path0 + "getavailablequestionnaires", u.Token).Json();
            var item = list.Single();
            Assert.Equal(q, (int)item["questionnaire_id"]);
            Assert.Equal(new[] { store }, item["RelatedTeamsIDs"].Select(t => (int)t));
            var options = item["Sections"].Single()["Questions"].Single()["Options"];
            Assert.Equal(new[] { "Yes", "No" }, options.Select(o => (string)o["text"]));

            Assert.Equal(q, (int)Api.Get(Path0 + "getquestionnairesById?id=" + q, u.Token).Json().Single()["questionnaire_id"]);
            Assert.Empty(Api.Get(Path0 + "getquestionnairesById?id=" + inactive, u.Token).Json());
            Assert.Empty(Api.Get(Path0 + "getquestionnairesById?id=" + elsewhere, u.Token).Json());
        }

        [Fact]
        public void SubmitStoresANewAnswerOnce()
        {
            var u = new User();
            int store, question, yes;
            var q = Questionnaire(u, out store, out question, out yes);
            var body = new { mobile_answer_id = Guid.NewGuid(), questionnaire_id = q, store_id = store, answers = new[] { new { question_id = question, option_id = yes, value = "ok" } } };

            var first = Api.Post(Path0 + "submitmobileevaluationanswer", body, u.Token).Json();
            Assert.True((bool)first["success"]);
            Assert.Equal(5m, (decimal)first["result"]);
            Assert.Equal(body.mobile_answer_id.ToString(), (string)first["mobile_answer_id"]);
            Assert.Equal(yes, Api.Id("select option_id from questionnaire_answer_detail where questionnaire_answer_id = @p0", (int)first["questionnaire_answer_id"]));

            Assert.Equal("Update not supported yet", (string)Api.Post(Path0 + "submitmobileevaluationanswer", body, u.Token).Json()["message"]);

            Api.Sql("delete from company_person where person_id = @p0", u.PersonId);
            var lost = Api.Post(Path0 + "submitmobileevaluationanswer", new { mobile_answer_id = Guid.NewGuid(), questionnaire_id = q }, u.Token).Json();
            Assert.False((bool)lost["success"]);
            Assert.Equal("User could not be located", (string)lost["message"]);
        }

        [Fact]
        public void UploadsLandInZipCache()
        {
            var u = new User();
            var cache = Path.Combine(Api.Root, "src/zipCache");
            var name = Api.Unique("photo") + ".jpg";
            Assert.Equal(HttpStatusCode.OK, Api.Post(Path0 + "uploadattachmentanswer?answerId=7&fileName=" + name, "picture", u.Token).StatusCode);
            Assert.Contains(Directory.GetFiles(cache, "*.zip"), f => File.ReadAllText(f).Contains("7_" + name));

            var zipName = Api.Unique("batch");
            Assert.Equal(HttpStatusCode.OK, Api.Post(Path0 + "uploadzipattachments?fileName=" + zipName, "zipbytes", u.Token).StatusCode);
            Assert.Equal(HttpStatusCode.OK, Api.Post(Path0 + "uploadzipattachments?fileName=" + zipName, "theirs", new User().Token).StatusCode);
            Assert.Equal("zipbytes", File.ReadAllText(Path.Combine(cache, u.PersonId.ToString(), zipName + ".zip")));

            Assert.Equal(HttpStatusCode.BadRequest, Api.Post(Path0 + "uploadzipattachments?fileName=" + Api.Unique("e"), "", u.Token).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, Api.Post(Path0 + "uploadattachmentanswer?answerId=7&fileName=e.jpg", "", u.Token).StatusCode);
        }
    }
}
