/*
 * The three trace methods share one signature. The caller passes only the text, and the compiler
 * fills in the calling member name, source file path and line number through the caller-info
 * attributes, defaulting to empty strings and zero.
 */
using System.Runtime.CompilerServices;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	/// <summary>
	/// Writes trace information at three levels of detail.
	/// </summary>
	public interface ILogger
	{
		void Trace1(string info,
		            [CallerMemberName] string memberName = "",
		            [CallerFilePath] string sourceFilePath = "",
		            [CallerLineNumber] int sourceLineNumber = 0);

		void Trace2(string info,
		            [CallerMemberName] string memberName = "",
		            [CallerFilePath] string sourceFilePath = "",
		            [CallerLineNumber] int sourceLineNumber = 0);

		void Trace3(string info,
		            [CallerMemberName] string memberName = "",
		            [CallerFilePath] string sourceFilePath = "",
		            [CallerLineNumber] int sourceLineNumber = 0);
	}
}
