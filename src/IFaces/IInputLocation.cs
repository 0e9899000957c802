using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	/// <summary>
	/// Provides methods to access <see cref="SheetPart"/>s. Sheet parts can be accessed by the id defined in
	/// <see cref="SheetPart.Id"/>.
	/// </summary>
	internal interface IInputLocation
	{
		/// <summary>
		/// Gets a <see cref="SheetPart"/> identified by <see cref="SheetPartId"/>.
		/// </summary>
		/// <param name="id">Identifier of the sheet.</param>
		SheetPart GetSheetPart(SheetPartId id);

		/// <summary>
		/// Removes a sheet part.
		/// </summary>
		/// <param name="sheetPart">The sheet part to remove.</param>
		bool RemoveSheetPart(SheetPart sheetPart);

		/// <summary>
		/// Gets the number of sheetparts that are buffered.
		/// </summary>
		/// <returns>The number of sheetparts that are buffered at the moment of calling this method.</returns>
		int GetSheetPartBufferSize();

		/// <summary>
		/// Removes all sheet parts.
		/// </summary>
		void RemoveAllSheetParts();

		/// <summary>
		/// Removes all order links
		/// </summary>
		void RemoveAllOrderLinks();

		/// <summary>
		/// Gets all the link between sheet parts.
		/// </summary>
		IEnumerable<SheetPartOrderLink> GetOrderLinks();

		/// <summary>
		/// Gets the sheetparts available.
		/// </summary>
		IEnumerable<SheetPart> GetSheetParts();

		/// <summary>
		/// Produces sheet parts.
		/// </summary>
		/// <param name="sheetSettings">The settings for a new sheet.</param>
		Availability Produce (SheetSettings sheetSettings);

		/// <summary>
		/// Is called to indicate that finishing data has been produced.
		/// </summary>
		void Finish ();
    }
}
