/*
 * Computes a result of type T from one object history; T is covariant.
 */
using Ixvera.Dorronex.Sheela.Lib.Extractor;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	public interface IQuery<out T>
	{
		T Start (ObjectHistory objectHistory);
	}
}
