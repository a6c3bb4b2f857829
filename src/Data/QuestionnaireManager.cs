/*
 * Reads a complete questionnaire for the mobile app and stores answers sent from it. Reading takes
 * four queries: the header, then all options, all questions and all sections of the questionnaire.
 * The tree is then built in memory through lookups keyed by section_id and question_id. Storing an
 * answer is a single PostgreSQL statement whose data-modifying CTEs insert the answer row and its
 * detail rows together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public class QuestionnaireManager : ServiceBase
    {
        public QuestionnaireManager(ApplicationDbContext context) : base(context)
        {
        }

        /// <summary>A company's questionnaire with its sections, questions and answer options, in their order.</summary>
        public FullQuestionnaireDTO GetAvailableQuestionnaireMobileData(int questionnaire_id, int company_id)
        {
            // Also filtering on company_id makes another company's questionnaire come back as
            // null.
            var questionnaire = Query<FullQuestionnaireDTO>(
                "select questionnaire_id, name, description from questionnaire where questionnaire_id = @questionnaire_id and company_id = @company_id",
                new { questionnaire_id, company_id }).FirstOrDefault();
            if (questionnaire == null)
                return null;
            // A lookup keeps each group in the order the query returned it, so every question's
            // options stay sorted by sort_order and then option_id.
            var options = Query<QuestionnaireOption>(
                "select o.* from questionnaire_option o join questionnaire_question q on q.question_id = o.question_id " +
                "join questionnaire_section s on s.section_id = q.section_id where s.questionnaire_id = @questionnaire_id order by o.sort_order, o.option_id",
                new { questionnaire_id }).ToLookup(o => o.question_id);
            var questions = Query<QuestionnaireQuestion>(
                "select q.* from questionnaire_question q join questionnaire_section s on s.section_id = q.section_id " +
                "where s.questionnaire_id = @questionnaire_id order by q.sort_order, q.question_id",
                new { questionnaire_id }).ToLookup(q => q.section_id);
            questionnaire.Sections = Query<QuestionnaireSection>(
                "select * from questionnaire_section where questionnaire_id = @questionnaire_id order by sort_order, section_id",
                new { questionnaire_id });
            foreach (var section in questionnaire.Sections)
            {
                // A lookup gives an empty sequence for a missing key, so a section with no
                // questions gets an empty list rather than an error.
                section.Questions = questions[section.section_id].ToList();
                foreach (var question in section.Questions)
                    question.Options = options[question.question_id].ToList();
            }
            return questionnaire;
        }

        /// <summary>The id of the answer stored under a mobile answer id, 0 if none.</summary>
        public int GetQuestionnaireAnswerIDFromMobileID(Guid mobile_answer_id)
        {
            // Lets a resent mobile answer be matched to the one already stored.
            return Scalar<int>("select questionnaire_answer_id from questionnaire_answer where mobile_answer_id = @mobile_answer_id", new { mobile_answer_id });
        }

        /// <summary>Stores a mobile answer and its question answers in one statement (option id 0 for none); its score is the sum of the chosen options' scores.</summary>
        public EvaluationAnswerSubmitResponse CreateMobileEvaluationAnswer(MobileEvaluationAnswerDTO data, int person_id, int company_id)
        {
            // Null answers count as none: the arrays are empty, the score is 0 and no detail rows
            // are written.
            var answers = data.answers ?? new List<MobileQuestionAnswerDTO>();
            // Row i of the three unnested arrays pairs question_ids[i], option_ids[i] and
            // values[i]. Option id 0 joins no option, adds no score and is stored as NULL through
            // nullif. For example, options scored 2 and 3 plus one text answer give a score of 5.
            // The aggregate insert always yields one row, so Single succeeds, and PostgreSQL runs
            // the d insert even though nothing selects from it.
            var stored = Query<QuestionnaireAnswer>(
                "with a as (insert into questionnaire_answer (mobile_answer_id, questionnaire_id, company_id, person_id, store_id, score) " +
                "select @mobile_answer_id, @questionnaire_id, @company_id, @person_id, cast(@store_id as int), coalesce(sum(o.score), 0) " +
                "from unnest(@option_ids) x(option_id) left join questionnaire_option o on o.option_id = x.option_id returning questionnaire_answer_id, score), " +
                "d as (insert into questionnaire_answer_detail (questionnaire_answer_id, question_id, option_id, value) " +
                "select a.questionnaire_answer_id, x.question_id, nullif(x.option_id, 0), x.value from a, unnest(@question_ids, @option_ids, @values) x(question_id, option_id, value)) " +
                "select questionnaire_answer_id, score from a",
                new
                {
                    data.mobile_answer_id,
                    data.questionnaire_id,
                    company_id,
                    person_id,
                    data.store_id,
                    question_ids = answers.Select(x => x.question_id).ToArray(),
                    option_ids = answers.Select(x => x.option_id ?? 0).ToArray(),
                    values = answers.Select(x => x.value).ToArray()
                }).Single();
            // The success flag is always true here; failures surface as exceptions from the query.
            return new EvaluationAnswerSubmitResponse(true, stored.score, "Answer saved") { questionnaire_answer_id = stored.questionnaire_answer_id };
        }
    }
}
