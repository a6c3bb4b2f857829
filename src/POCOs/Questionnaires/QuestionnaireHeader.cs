/*
 * A questionnaire's id, name and description. FullQuestionnaireDTO extends it with sections.
 */
namespace SELMELIN.POCOs
{
    public class QuestionnaireHeader
    {
        public int questionnaire_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
    }
}
