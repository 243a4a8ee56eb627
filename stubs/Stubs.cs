// Stand-in for Nancy 2, Topshelf, Topshelf.Nancy and the Decrypt library (not to be had here): the members called.
// Runs until Ctrl+C or SIGTERM; install-time settings do nothing; Nancy hands HTTP to ASP.NET Core.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Nancy;
using Nancy.Hosting.Self;
using Nancy.TinyIoc;

namespace Nancy.TinyIoc
{
    public class TinyIoCContainer
    {
        internal Dictionary<Type, object> Instances = new();

        public void Register<T>(T instance) => Instances[typeof(T)] = instance;
    }
}

namespace Nancy
{
    public enum HttpStatusCode
    {
        OK = 200
    }

    public class DefaultNancyBootstrapper
    {
        protected virtual void ConfigureApplicationContainer(TinyIoCContainer container)
        {
        }

        internal void Configure(TinyIoCContainer container) => ConfigureApplicationContainer(container);
    }

    public class Response
    {
        public IResult AsJson(object model, HttpStatusCode statusCode) => Results.Json(model, statusCode: (int)statusCode);
    }

    public class NancyModule
    {
        internal string ModulePath;
        internal Dictionary<string, Func<dynamic, Task<object>>> Routes = new();
        public Response Response = new();

        public NancyModule(string modulePath) => ModulePath = modulePath;

        public void Get(string path, Func<dynamic, Task<object>> action) => Routes[path] = action;
    }
}

namespace Nancy.Hosting.Self
{
    public class HostConfiguration
    {
        public UrlReservations UrlReservations = new();
    }

    public class UrlReservations
    {
        public bool CreateAutomatically;
    }
}

namespace Topshelf
{
    public static class HostFactory
    {
        public static void Run(Action<HostConfigurator> configure)
        {
            var host = new HostConfigurator();
            configure(host);
            host.Run();
        }
    }

    public class HostConfigurator
    {
        internal Action Run;

        public void Service<T>(Action<ServiceConfigurator<T>> configure)
        {
            var service = new ServiceConfigurator<T>();
            configure(service);
            // Unlike Topshelf, which waits for a stop signal before calling the stop action, this
            // stub calls Stopped as soon as Started returns, which here happens only once the web
            // app shuts down.
            Run = () =>
            {
                // The factory gets null where Topshelf passes the host settings.
                T instance = service.Factory(null);
                service.Started(instance);
                service.Stopped(instance);
            };
        }

        public void RunAsNetworkService() { }

        public void StartAutomatically() { }

        public void SetServiceName(string name) { }

        public void SetDisplayName(string name) { }

        public void SetDescription(string description) { }
    }

    public class ServiceConfigurator<T>
    {
        internal Func<object, T> Factory;
        internal Action<T> Started, Stopped;

        public void ConstructUsing(Func<object, T> factory) => Factory = factory;

        public void WhenStarted(Action<T> start) => Started += start;

        public void WhenStopped(Action<T> stop) => Stopped += stop;
    }
}

namespace Topshelf.Nancy
{
    public class NancyConfigurator
    {
        internal int Port;

        /// <summary>
        /// The configuration is built and then discarded, so settings such as UrlReservations have
        /// no effect here.
        /// </summary>
        public void ConfigureNancy(Action<HostConfiguration> configure) => configure(new HostConfiguration());

        public void AddHost(int port) => Port = port;

        public void OpenFirewallPortsOnInstall(string ruleName) { }
    }

    public static class NancyServiceExtensions
    {
        public static void WithNancyEndpoint<T>(this ServiceConfigurator<T> service, HostConfigurator host, Action<NancyConfigurator> configure)
        {
            var config = new NancyConfigurator();
            configure(config);
            service.WhenStarted(instance => Serve(System.Reflection.Assembly.GetEntryAssembly().GetTypes(), config.Port));
        }

        static void Serve(Type[] types, int port)
        {
            var app = WebApplication.Create();
            var container = new TinyIoCContainer();
            ((DefaultNancyBootstrapper)Activator.CreateInstance(types.First(t => t.IsSubclassOf(typeof(DefaultNancyBootstrapper))))).Configure(container);
            foreach (var type in types.Where(t => t.IsSubclassOf(typeof(NancyModule))))
            {
                var constructor = type.GetConstructors()[0];
                // Constructor arguments come only from registered instances, and an unregistered
                // type throws; TinyIoC would also build unregistered concrete classes.
                var module = (NancyModule)constructor.Invoke(constructor.GetParameters().Select(p => container.Instances[p.ParameterType]).ToArray());
                foreach (var route in module.Routes)
                {
                    app.MapGet(module.ModulePath + route.Key, async (HttpRequest request) =>
                    {
                        IDictionary<string, object> args = new ExpandoObject();
                        foreach (var value in request.RouteValues)
                        {
                            args.Add(value);
                        }
                        return (IResult)await route.Value(args);
                    });
                }
            }
            app.Run("http://localhost:" + port);
        }
    }
}

namespace Decrypt
{
    // Stand-in: a stored password is the Base64 of its UTF-8 text; mode "1", the only one called, turns it back.
    public class am_futility
    {
        public string encryptto(string text, string mode) => System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }
}
