/*
 * A stored answer to a questionnaire, with the score it earned.
 */
namespace SELMELIN.POCOs
{
    public class QuestionnaireAnswer
    {
        public int questionnaire_answer_id { get; set; }
        public decimal score { get; set; }
    }
}
