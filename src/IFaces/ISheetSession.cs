namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	/// <summary>
	/// A session takes the pages of one deliverset at a time and gives back the sheets made of them.
	/// </summary>
	public interface ISheetSession : IDeliverSetConsumer, ISheetProducer
	{
	}
}
