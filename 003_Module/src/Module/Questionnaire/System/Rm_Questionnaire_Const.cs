/*
 * Shared questionnaire identifiers; SystemQuestionnaire.start reassigns slug from the debug flag.
 */
namespace Module.Questionnaire.System
{
	public class Rm_Questionnaire_Const
	{
		public static string slug = "rm_questionnaire_userinfo";

		public static string ques_version = "1.1";
	}
}
