using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    /// <summary>A questionnaire with everything the mobile app shows: sections, questions and their answer options.</summary>
    public class FullQuestionnaireDTO : QuestionnaireHeader
    {
        public List<QuestionnaireSection> Sections { get; set; }
        public List<int> RelatedTeamsIDs { get; set; }
    }
}
