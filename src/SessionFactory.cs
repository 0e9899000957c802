/*
 * Hands out a new SheetSession on each call, giving it a factory that builds a
 * PRISMAsyncActorConfigurator from the job and deliverset settings whenever a deliverset is
 * opened.
 */
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.ParameterConverters;

namespace Ixvera.Dorronex.Sheela.Lib
{
    public class SessionFactory : ISessionFactory
    {
        public ISystemConfiguration SystemConfiguration { get; }

        public SessionFactory(ISystemConfiguration systemConfiguration)
        {
            SystemConfiguration = systemConfiguration;
        }

        public ISheetSession CreateSheetSession()
        {
            return new SheetSession((jobSettings, deliversetSettings) => new PRISMAsyncActorConfigurator(jobSettings, deliversetSettings));
        }
    }
}
