/*
 * Receives a deliver set as open, PDL pages, close; flags mark the job's first and last set.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;

namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
    public interface IDeliverSetConsumer
    {
        void OpenDeliverset(bool firstSetOfJob, DeliversetSettings deliversetSettings, JobSettings jobSettings);

        void AddPdlPage(PdlPageSettings pdlPageSettings);
 
        void CloseDeliverset(bool lastSetOfJob);
    }
}
