namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	/// <summary>
	/// Produces placements.
	/// </summary>
	internal interface IPlacementProducer
	{
		/// <summary>
		/// Gets or sets the output.
		/// </summary>
		/// <value>The output.</value>
		IPlacementOutputQueue OutputQueue { get; set; }
	}
}
