using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	#region ISheetPartProducer

	/// <summary>
	/// A producer of <see cref="SheetPart"/>s.
	/// </summary>
	internal interface ISheetPartProducer
	{
		/// <summary>
		/// The output location has to be set before Produce is called, so that produced parts have
		/// somewhere to go.
		/// </summary>
		void SetOutputLocation(IOutputLocation outputLocation);

		Availability Produce (SheetSettings sheetSettings);

		/// <summary>
		/// Is called to indicate that finishing data has been produced.
		/// </summary>
		void Finish ();
	}
	#endregion

	#region IOutputLocation

	/// <summary>
	/// Allows access to a store where sheet parts can be put.
	/// </summary>
	internal interface IOutputLocation
	{
		/// <summary>
		/// Produced sheet parts and the order links between them go into the same store.
		/// </summary>
		void AddSheetPart (SheetPart sheetPart);

		void AddOrderLink (SheetPartOrderLink orderLink);
	}
	#endregion
}
