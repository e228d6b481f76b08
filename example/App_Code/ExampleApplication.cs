/*
 * The example's application: does the dashboard's part for the gadget. It routes the gadget's
 * actions, composes its controller with the store factory, and fills the stores from the data
 * folder that the XFormSearchData setting names.
 */
using System;
using System.Web;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Web.Mvc;
using System.Web.Routing;
using System.Xml;
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using EPiServer.Shell.Composition;
using EPiServer.XForms;

public class ExampleApplication : HttpApplication
{
    void Application_Start(object sender, EventArgs e)
    {
        RouteTable.Routes.MapRoute("XFormSearch", "XFormSearch/{action}", new { controller = "XFormSearch" });
        var container = new CompositionContainer();
        container.ComposeExportedValue(DynamicDataStoreFactory.Instance);
        ControllerBuilder.Current.SetControllerFactory(new CompositionControllerFactory(container));
        LoadForms(Path.Combine(HttpRuntime.AppDomainAppPath, ConfigurationManager.AppSettings["XFormSearchData"]));
    }

    // Each NAME.form.xml holds a form's XForms definition, its root carrying the form's id and name;
    // NAME.posts.xml beside it holds the form's posts, a post element each with a child per field.
    static void LoadForms(string folder)
    {
        var forms = DynamicDataStoreFactory.Instance.GetOrCreateStore("XForms");
        foreach (var file in Directory.GetFiles(folder, "*.form.xml"))
        {
            var definition = new XmlDocument();
            definition.Load(file);
            var id = new Guid(definition.DocumentElement.GetAttribute("id"));
            var form = new PropertyBag();
            form["Id"] = new Identity(id);
            form["FormName"] = HttpUtility.HtmlEncode(definition.DocumentElement.GetAttribute("name"));
            form["FormXml"] = definition.OuterXml;
            forms.Save(form);

            var posts = new XmlDocument();
            posts.Load(file.Replace(".form.xml", ".posts.xml"));
            foreach (XmlElement post in posts.DocumentElement.SelectNodes("post"))
            {
                var bag = new PropertyBag();
                foreach (XmlNode field in XForm.CreateInstance(id).InstanceRoot.ChildNodes)
                    bag[field.Name] = post[field.Name] == null ? "" : post[field.Name].InnerText;
                bag["Meta_DatePosted"] = DateTime.Parse(post.GetAttribute("Meta_DatePosted"), CultureInfo.InvariantCulture);
                bag["Meta_UserName"] = post.GetAttribute("Meta_UserName");
                XFormData.GetStore(id).Save(bag);
            }
        }
    }
}
