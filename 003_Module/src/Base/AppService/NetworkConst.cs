/*
 * Global static flags; AccountManager.InitAccount logs isDebug.
 */
namespace Base.AppService
{
	public static class NetworkConst
	{
		public static bool isDebug;

		public static bool isQuestionnaireDebug;
	}
}
