using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers
{
	/// <summary>
	/// Used as parameter for the <see cref="PageChimneyActorParameterConverter"/>. It will be used to
	/// supply a <see cref="Rectangle"/> the <see cref="EraseContentActor"/> will erase. This allows the erasement of
	/// the inner page chimney margin. For the margins between/around pages the erase margin will be used.
	/// </summary>
	/// <param name="inContent">In content.</param>
	public delegate Rectangle PageChimneyMarginEraseBoxSupplier(Content inContent);

	/// <summary>
	/// Used as parameter for the <see cref="PageChimneyActorParameterConverter"/>. It will be used to
	/// supply a <see cref="Rectangle"/> the <see cref="EraseContentActor"/> will considered during alignment. This 
	/// allows the alignment of the page chimney margin on a certain area.
	/// </summary>
	/// <param name="inContent">In content.</param>
	public delegate Rectangle PageChimneyAlignmentBoxSupplier(Content inContent);
}
