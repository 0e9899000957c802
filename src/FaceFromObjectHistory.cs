/*
 * Maps an object history to a face, as FaceIfContent builds.
 */
using Ixvera.Dorronex.Sheela.Lib.Extractor;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib
{
	public delegate Face FaceFromObjectHistory(ObjectHistory objectHistory);
}
