using System;
using System.IO;
using System.Reflection;

public static class AssemblyResolver
{
	private static Assembly FindMainAssembly(AssemblyName e)
	{
		if (e == null)
		{
			throw new ArgumentNullException("assemblyName");
		}
		if (!e.Name.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase))
		{
			throw new ArgumentException("assemblyName");
		}
		Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
		string b = e.Name.Substring(0, e.Name.Length - 10);
		foreach (Assembly assembly in assemblies)
		{
			if (assembly.GetName().Name == b)
			{
				return assembly;
			}
		}
		return null;
	}

	private static Assembly LoadSatelliteAssembly(AssemblyName e, Assembly requestingAssembly)
	{
		if (e != null && e.CultureInfo != null)
		{
			Assembly assembly;
			for (;;)
			{
				string name = e.Name.Substring(0, e.Name.Length - 10);
				string text = string.Format("{0}.{1}.resources", name, e.CultureInfo.Name);
				assembly = (requestingAssembly ?? FindMainAssembly(e));
				if (assembly == null)
				{
					break;
				}
				using (Stream manifestResourceStream = assembly.GetManifestResourceStream(text))
				{
					if (manifestResourceStream != null)
					{
						byte[] array = new byte[manifestResourceStream.Length];
						manifestResourceStream.Read(array, 0, array.Length);
						return Assembly.Load(array);
					}
				}
				string name2 = e.CultureInfo.Parent.Name;
				if (string.IsNullOrEmpty(name2))
				{
					return null;
				}
				e = new AssemblyName(e.FullName.Replace(string.Format("Culture={0}", e.CultureInfo.Name), string.Format("Culture={0}", name2)));
			}
			return assembly;
		}
		return null;
	}

	private static bool IsResourceAssembly(AssemblyName e)
	{
		return e.Name.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase);
	}

	internal static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
	{
		AssemblyName assemblyName = new AssemblyName(args.Name);
		if (!AssemblyResolver.IsResourceAssembly(assemblyName))
		{
			return null;
		}
		return AssemblyResolver.LoadSatelliteAssembly(assemblyName, args.RequestingAssembly);
	}

	public static void RegisterAssemblyResolver()
	{
		AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolver.OnAssemblyResolve;
	}
}
