using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    /// <summary>A filled-in questionnaire sent by the mobile app; mobile_answer_id is made on the phone.</summary>
    public class MobileEvaluationAnswerDTO
    {
        public Guid mobile_answer_id { get; set; }
        public int questionnaire_id { get; set; }
        public int? store_id { get; set; }
        public List<MobileQuestionAnswerDTO> answers { get; set; }
    }

    /// <summary>One question's answer: the option chosen, or a value typed in.</summary>
    public class MobileQuestionAnswerDTO
    {
        public int question_id { get; set; }
        public int? option_id { get; set; }
        public string value { get; set; }
    }
}
