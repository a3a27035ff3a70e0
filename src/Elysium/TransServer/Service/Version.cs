/*
 * Reads the assembly's title once, when the type is initialized, and exposes it as the service
 * name.
 */
using System;
using System.Reflection;
namespace Elysium.TransServer.Service
{
    public class Version
    {
        static Assembly assembly = Assembly.GetExecutingAssembly();
        public static readonly string serviceName = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute))).Title;
    }
}
