using Ixvera.Dorronex.Sheela.Lib.Objects;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Actions
{
	/// <summary>
	/// Used to initialize the <see cref="OrientateActorParameters"/>.
	/// </summary>
	internal delegate void OrientateActorInitializeParametersSupplier(SheetSettings settings);
}
