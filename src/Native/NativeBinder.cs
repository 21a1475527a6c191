using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;

/// <summary>
/// Binds delegates to unmanaged exports described by a DllImportAttribute
/// </summary>
internal static class NativeBinder
{
    private static readonly ModuleBuilder module = AppDomain.CurrentDomain
        .DefineDynamicAssembly(new AssemblyName("NativeBinderImports"), AssemblyBuilderAccess.Run)
        .DefineDynamicModule("NativeBinderImports");

    private static int typeCount;

    /// <summary>
    /// A delegate of type T bound to the attribute's library and entry point; the library is loaded on the first call,
    /// which throws DllNotFoundException or EntryPointNotFoundException when it can't be
    /// </summary>
    public static void GetDelegate<T>(DllImportAttribute attribute, out T method)
        where T : Delegate
    {
        MethodInfo invoke = typeof(T).GetMethod("Invoke");
        ParameterInfo[] parameters = invoke.GetParameters();
        Type import;
        lock (module)
        {
            TypeBuilder type = module.DefineType("Import" + ++typeCount, TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            MethodBuilder builder = type.DefinePInvokeMethod("Invoke", attribute.Value, attribute.EntryPoint,
                MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.PinvokeImpl, CallingConventions.Standard,
                invoke.ReturnType, parameters.Select(parameter => parameter.ParameterType).ToArray(),
                attribute.CallingConvention, attribute.CharSet);
            if (attribute.PreserveSig)
            {
                builder.SetImplementationFlags(MethodImplAttributes.PreserveSig);
            }
            for (int i = 0; i < parameters.Length; i++)
            {
                builder.DefineParameter(i + 1, parameters[i].Attributes & (ParameterAttributes.In | ParameterAttributes.Out), parameters[i].Name);
            }
            import = type.CreateType();
        }
        method = (T)Delegate.CreateDelegate(typeof(T), import.GetMethod("Invoke"));
    }
}
