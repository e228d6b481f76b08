<%@ Page Language="C#" %>
<%@ Import Namespace="EPiServer.Shell.Gadgets" %>
<%
    // A dashboard with one gadget, found as the dashboard finds it: through its attributes.
    var gadgetId = new Guid("6f1c2d9e-0b7a-4c53-9d2e-5a8b3c4d1e0f");
    var gadgetType = typeof(EPiServerXFormSearchGadget.Controllers.XFormSearchController);
    var gadget = (GadgetAttribute)Attribute.GetCustomAttribute(gadgetType, typeof(GadgetAttribute));
    Func<Type, string, string> resource = (resourceType, name) => HttpUtility.HtmlEncode(resourceType.GetProperty(name).GetValue(null, null));
%>
<!DOCTYPE html>
<html>
<head>
    <title>Dashboard</title>
    <script type="text/javascript">
        var epi = { shell: { resource: {
            items: {},
            add: function (name, value) { this.items[name] = value; },
            get: function (name) { return this.items[name]; }
        } } };
    </script>
    <% foreach (EPiServer.Shell.Web.ScriptResourceAttribute script in gadgetType.GetCustomAttributes(typeof(EPiServer.Shell.Web.ScriptResourceAttribute), false)) { %>
    <script type="text/javascript" src="<%= ResolveUrl("~/" + script.Path) %>"></script>
    <% } %>
</head>
<body>
    <h2><%= resource(gadget.ResourceType, "Title") %></h2>
    <ul class="menu">
    <% foreach (var method in gadgetType.GetMethods()) {
           var action = (GadgetActionAttribute)Attribute.GetCustomAttribute(method, typeof(GadgetActionAttribute));
           if (action != null) { %>
        <li><a href="#" data-action="<%= method.Name %>"><%= resource(action.ResourceType, action.TextResourceKey) %></a></li>
    <% } } %>
    </ul>
    <div id="gadget"></div>
    <script type="text/javascript">
        var gadget = {
            id: '<%= gadgetId %>',
            element: document.getElementById('gadget'),
            actionUrl: function (action) { return '<%= ResolveUrl("~/XFormSearch/") %>' + action; }
        };

        // Loads an action's view into the gadget and runs the scripts that it names.
        function show(action, done) {
            var request = new XMLHttpRequest();
            request.open('GET', gadget.actionUrl(action) + '?gadgetId=' + gadget.id);
            request.onload = function () {
                gadget.element.innerHTML = request.responseText;
                Array.prototype.forEach.call(gadget.element.querySelectorAll('script[src]'), function (script) {
                    var run = document.createElement('script');
                    run.src = script.src;
                    document.head.appendChild(run);
                });
                if (done) done();
            };
            request.send();
        }

        document.querySelector('.menu').addEventListener('click', function (event) {
            var action = event.target.getAttribute('data-action');
            if (action) {
                event.preventDefault();
                show(action);
            }
        });
        show('Index', function () { <%= gadget.ClientScriptInitMethod %>(null, gadget); });
    </script>
</body>
</html>
