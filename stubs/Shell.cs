/*
 * Stand-in for the CMS host's dashboard shell: the attributes through which the dashboard finds a
 * gadget's title, init script and menu actions, and the MEF composition of controllers.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Web.Mvc;
using System.Web.Routing;

namespace EPiServer.Shell.Gadgets
{
    [AttributeUsage(AttributeTargets.Class)]
    public class GadgetAttribute : Attribute
    {
        /// <summary>The client function the dashboard calls once the gadget's Index is loaded.</summary>
        public string ClientScriptInitMethod { get; set; }

        /// <summary>The type whose static Title property gives the gadget's title.</summary>
        public Type ResourceType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class GadgetActionAttribute : Attribute
    {
        public Type ResourceType { get; set; }

        /// <summary>The static property of ResourceType that gives the menu entry's label.</summary>
        public string TextResourceKey { get; set; }
    }
}

namespace EPiServer.Shell.Web
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ScriptResourceAttribute : Attribute
    {
        public string Path { get; set; }
    }
}

namespace EPiServer.Shell.Composition
{
    /// <summary>Creates controllers as MVC does, then satisfies their [Import]s from the container.</summary>
    public class CompositionControllerFactory : DefaultControllerFactory
    {
        private readonly CompositionContainer container;

        public CompositionControllerFactory(CompositionContainer container)
        {
            this.container = container;
        }

        protected override IController GetControllerInstance(RequestContext requestContext, Type controllerType)
        {
            var controller = base.GetControllerInstance(requestContext, controllerType);
            container.SatisfyImportsOnce(controller);
            return controller;
        }
    }
}
