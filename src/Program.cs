/*
 * Runs the API as a Windows service through Topshelf, with Nancy self-hosted on the port from the
 * _apiPort app setting. SecUserManagerService does no work on start or stop. WithNancyEndpoint
 * ties the HTTP host's lifetime to it, and Nancy discovers the bootstrapper and modules itself.
 */
using Nancy;
using Nancy.TinyIoc;
using Nancy.Hosting.Self;
using System.Configuration;
using Topshelf;
using Topshelf.Nancy;
using MgrSecMsUser.Service.DbAccess;

namespace MgrSecMsUser.Service
{
    class Program
    {
        static void Main(string[] args)
        {
            string portstr = ConfigurationManager.AppSettings["_apiPort"];
            // int.Parse throws if the setting is missing or not a number, so the process fails
            // before Topshelf runs.
            int _apiPort = int.Parse(portstr);
            HostFactory.Run(x =>
            {
                x.Service<SecUserManagerService>(s =>
                {
                    s.ConstructUsing(settings => new SecUserManagerService());
                    s.WhenStarted((service) => service.Start());
                    s.WhenStopped((service) => service.Stop());
                    s.WithNancyEndpoint(x, c =>
                    {
                        c.ConfigureNancy(nancyHostConfigurator =>
                        {
                            // Lets Nancy create the URL reservation for the port itself.
                            nancyHostConfigurator.UrlReservations.CreateAutomatically = true;
                        });
                        c.AddHost(port: _apiPort);
                        c.OpenFirewallPortsOnInstall("ELTEDOR.MgrSecMsUser");
                    });
                });
                x.RunAsNetworkService();
                x.StartAutomatically();
                x.SetServiceName("MgrSecMsUser.ApiService");
                x.SetDisplayName("MgrSecMsUser.ApiService");
                x.SetDescription("MgrSecMsUser Manager Service.");
            });
        }
    }

    public class SecUserManagerService
    {
        public bool Start()
        {

            return true;
        }

        public bool Stop()
        {
            return true;
        }
    }
}
