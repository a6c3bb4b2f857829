namespace SELMELIN.POCOs
{
    /// <summary>What a submitted mobile answer came to: result is the answer's score when it was stored, else a code.</summary>
    public class EvaluationAnswerSubmitResponse
    {
        public EvaluationAnswerSubmitResponse(bool success, decimal result, string message)
        {
            this.success = success;
            this.result = result;
            this.message = message;
        }

        public bool success { get; set; }
        public decimal result { get; set; }
        public string message { get; set; }
        public string mobile_answer_id { get; set; }
        public int questionnaire_id { get; set; }
        public int questionnaire_answer_id { get; set; }
    }
}
