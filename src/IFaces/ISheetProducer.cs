using Ixvera.Dorronex.Sheela.Lib.Objects;
namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	/// <summary>
	/// Indicates if a sheet has been produced or if the source can produce not more sheets or if more PDL is needed to
	/// produce sheet or spread information..
	/// </summary>
	public enum SheetAvailability
	{
		/// <summary>
		/// Zero is SheetAvailable. MorePdlPagesNeeded asks the caller to supply more PDL pages and
		/// then ask again.
		/// </summary>
		SheetAvailable = 0,
		MorePdlPagesNeeded,
		NoMoreSheetsAvailable
	}


	/// <summary>
	/// Indicates if the sheet has been produced or if the source can produce not more sheets or if more PDL is needed to
	/// produce sheet information..
	/// </summary>
	public enum SpreadAvailability
	{
		/// <summary>
		/// Zero is SpreadAvailable, so a default value means available.
		/// </summary>
		SpreadAvailable = 0,
		MorePdlPagesNeeded,
		NoMoreSpreadsAvailable
	}

	/// <summary>
	/// Hands out sheets and spreads one at a time. The result reports whether more PDL pages are
	/// needed.
	/// </summary>
	public interface ISheetProducer
	{
		/// <summary>
		/// Gets the next <see cref="Sheet"/>.
		/// </summary>
		SheetResult GetNextSheet ();

		/// <summary>
		/// Gets the next spread.
		/// </summary>
		/// <returns>The next spread.</returns>
		SpreadResult GetNextSpread();
	}
}
