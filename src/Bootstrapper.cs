/*
 * Registers one database access object, built from the "ConnectionString" configuration entry, as
 * the container instance that modules receive through their constructors.
 */
using MgrSecMsUser.Service.DbAccess;
using Nancy;
using Nancy.TinyIoc;
using System.Configuration;

namespace MgrSecMsUser.Service
{
    public class Bootstrapper : DefaultNancyBootstrapper
    {
        protected override void ConfigureApplicationContainer(TinyIoCContainer container)
        {
            container.Register<IMsSqlDbAccess>(new MsSqlDbAccess(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString));
        }
    }
}
