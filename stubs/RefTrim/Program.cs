// Build tool for the SQL Server stand-in: copies a reference System.Data.dll without the
// System.Data.SqlClient types and without the members whose signatures name them.
using System.Linq;
using Mono.Cecil;

static class Program
{
    static bool Removed(TypeReference t) =>
        t != null && (t.Namespace == "System.Data.SqlClient" || Removed(t.DeclaringType) || Removed(t.GetElementType() == t ? null : t.GetElementType())
            || (t is GenericInstanceType g && g.GenericArguments.Any(Removed)));

    static bool Names(MethodReference m) => Removed(m.ReturnType) || m.Parameters.Any(p => Removed(p.ParameterType));

    static void Main(string[] args)
    {
        var asm = AssemblyDefinition.ReadAssembly(args[0]);
        var module = asm.MainModule;
        foreach (var t in module.Types.Where(Removed).ToList()) module.Types.Remove(t);
        foreach (var t in module.GetTypes())
        {
            foreach (var m in t.Methods.Where(Names).ToList()) t.Methods.Remove(m);
            foreach (var p in t.Properties.Where(p => Removed(p.PropertyType)).ToList()) t.Properties.Remove(p);
            foreach (var e in t.Events.Where(e => Removed(e.EventType)).ToList()) t.Events.Remove(e);
            foreach (var f in t.Fields.Where(f => Removed(f.FieldType)).ToList()) t.Fields.Remove(f);
            foreach (var i in t.Interfaces.Where(i => Removed(i.InterfaceType)).ToList()) t.Interfaces.Remove(i);
        }
        foreach (var e in module.ExportedTypes.Where(e => e.Namespace == "System.Data.SqlClient").ToList()) module.ExportedTypes.Remove(e);
        asm.Write(args[1]);
    }
}
