namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	/// <summary>
	/// Performs a placement within the given <see cref="PlacementContext"/>.
	/// </summary>
	internal delegate void PlaceFunctionDelegate(PlacementContext context);
}
