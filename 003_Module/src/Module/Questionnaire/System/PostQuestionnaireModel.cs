/*
 * JSON body for a questionnaire post: the slug plus one nested answer record.
 */
using Newtonsoft.Json;

namespace Module.Questionnaire.System
{
	public class PostQuestionnaireModel
	{
		[JsonProperty]
		public string slug { get; set; }

		[JsonProperty]
		public Rm_questionnaire rm_questionnaire = new Rm_questionnaire();
	}
}
