/*
 * At application start, routes are registered so that .axd and .asmx requests bypass MVC routing.
 * Every other path maps to controller/action/id, and the defaults are the UUTools controller and
 * its Index action.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace MvcUpdate
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            RouteTable.Routes.IgnoreRoute("{resource}.asmx/{*pathInfo}");
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "UUTools", action = "Index", id = UrlParameter.Optional });
        }
    }
}
