/*
 * A titled section of a questionnaire, positioned by sort_order and holding its questions.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    public class QuestionnaireSection
    {
        public int section_id { get; set; }
        public string title { get; set; }
        public int sort_order { get; set; }
        public List<QuestionnaireQuestion> Questions { get; set; }
    }
}
