/*
 * A question inside a section. Options lists its choices, each with a score, and sort_order places
 * it among the section's questions.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    public class QuestionnaireQuestion
    {
        public int question_id { get; set; }
        public int section_id { get; set; }
        public string text { get; set; }
        public string question_type { get; set; }
        public bool required { get; set; }
        public int sort_order { get; set; }
        public List<QuestionnaireOption> Options { get; set; }
    }
}
