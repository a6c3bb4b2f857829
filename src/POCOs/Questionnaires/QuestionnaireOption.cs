/*
 * One answer choice for a question, carrying its score and its position by sort_order.
 */
namespace SELMELIN.POCOs
{
    public class QuestionnaireOption
    {
        public int option_id { get; set; }
        public int question_id { get; set; }
        public string text { get; set; }
        public decimal score { get; set; }
        public int sort_order { get; set; }
    }
}
