using Ixvera.Dorronex.Sheela.Lib.Extractor;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib
{
	/// <summary>
	/// Returns the <see cref="Face"/> for which a bar must be rendered, or 
	/// <see cref="Face.None"/> if no bar must be rendered for the given <see cref="Face"/>.
	/// </summary>
	internal delegate FaceFromObjectHistory BarPolicy(Face face);
}
