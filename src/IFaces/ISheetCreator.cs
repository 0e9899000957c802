using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	/// <summary>
	/// Creates <see cref="Sheet"/>s.
	/// </summary>
	public interface ISheetCreator
	{
		/// <summary>
		/// Gets the sheet id of the sheet most recently created by the current instance.
		/// </summary>
		/// <value>The sheet id of the sheet most recently created.</value>
		int CurrentSheetId { get; }

		/// <summary>
		/// Gets the sheet id used to create the next sheet. This value will be increased on the next
		/// <see cref="CreateSheet"/> call.
		/// </summary>
		/// <value>The next sheet id.</value>
		int NextSheetId { get; }

		/// <summary>
		/// Creates a sheet.
		/// </summary>
		/// <param name="feedEdge">Indicates the feed edge.</param>
		/// <param name="mediaDescription">Describes the media of the sheet.</param>
		/// <param name="mediaSource">The media source of the sheet.</param>
		Sheet CreateSheet (MediaFeedEdge feedEdge, MediaDescription mediaDescription, MediaSource mediaSource);
	}
}
