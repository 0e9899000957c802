using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	/// <summary>
	/// Enumerates over <see cref="Sheet"/>s.
	/// </summary>
	internal interface ISheetEnumerator
	{
		/// <summary>
		/// Gets the current <see cref="Sheet"/>.
		/// </summary>
		/// <value>The current <see cref="Sheet"/>.</value>
		Sheet Current { get; }

		/// <summary>
		/// Moves to the next <see cref="Sheet"/>.
		/// </summary>
		/// <returns>
		/// <c>true</c> if a new <see cref="Sheet"/> is available, <c>false</c> if evaluation should stop.
		/// </returns>
		bool MoveNext ();
	}
}
