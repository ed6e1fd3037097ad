/*
 * Declares comparisons of two template byte arrays that return a byte similarity, with optional
 * search parameters and an out count. LoadTemplate and MatchEx form a two-step path: MatchEx takes
 * only the second template, so it depends on a first template already loaded by LoadTemplate.
 */
namespace PELRIMEX.FPSDK.MA
{
	public interface IMatchingAlgorithm
	{
		byte Match(byte[] Template1, byte[] Template2);

		byte Match(byte[] Template1, byte[] Template2, SearchParams SearchParams);

		byte Match(byte[] Template1, byte[] Template2, SearchParams SearchParams, out int NumMatched);

		/// <summary>
		/// Also takes a finger index for each template and fills a MatchResult with the details.
		/// </summary>
		byte DetailedMatch(byte[] Template1, uint Finger1, byte[] Template2, uint Finger2, SearchParams SearchParams, out MatchResult MatchResult);

		void LoadTemplate(byte[] Template1);

		byte MatchEx(byte[] Template2);

		byte MatchEx(byte[] Template2, SearchParams SearchParams);

		byte MatchEx(byte[] Template2, SearchParams SearchParams, out int NumMatched);
	}
}
