using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using EPiServer.Data.Dynamic;
using EPiServer.Shell.Composition;
using EPiServerXFormSearchGadget.Controllers;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace EPiServerXFormSearchGadget.Tests
{
    /// <summary>Composes the controller as the host does, over fresh in-memory stores that hold the Forms.</summary>
    public class Host : CompositionControllerFactory
    {
        public static readonly Guid GadgetId = Guid.NewGuid();
        public readonly StringWriter Output = new StringWriter();

        public Host() : base(Container())
        {
        }

        private static CompositionContainer Container()
        {
            DynamicDataStoreFactory.Instance = new DynamicDataStoreFactory();
            Forms.Add();
            var container = new CompositionContainer();
            container.ComposeExportedValue(DynamicDataStoreFactory.Instance);
            return container;
        }

        public XFormSearchController Controller(string query = "")
        {
            // The response writes into Output so that exports can be read back; every controller
            // of one Host shares that writer.
            var context = new HttpContext(new HttpRequest("", "http://localhost/XFormSearch/SearchFormData", query), new HttpResponse(Output));
            var requestContext = new RequestContext(new HttpContextWrapper(context), new RouteData());
            var controller = (XFormSearchController)GetControllerInstance(requestContext, typeof(XFormSearchController));
            // Tests call actions directly rather than through MVC's Execute, so the context that
            // actions reach Request and Response through is set here.
            controller.ControllerContext = new ControllerContext(requestContext, controller);
            return controller;
        }
    }
}
