/*
 * Callback that gets a finger index and its frame rectangle after preprocessing, and returns a
 * bool.
 */
using System.Drawing;
namespace PELRIMEX.FPSDK.IP
{
	public delegate bool OnPreprocessingCompleteDelegate(uint FingerIndex, Rectangle Frame);
}
