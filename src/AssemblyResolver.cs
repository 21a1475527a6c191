/*
 * Supplies satellite resource assemblies that the runtime cannot find on disk by loading them from
 * resources embedded in an already loaded assembly. RegisterAssemblyResolver hooks
 * OnAssemblyResolve into the current AppDomain's AssemblyResolve event. The handler ignores any
 * request whose simple name does not end in ".resources". For the rest, LoadSatelliteAssembly
 * looks for an embedded resource named after the base assembly and the culture, walking up the
 * culture's parent chain. FindMainAssembly supplies the assembly to search when the event gives no
 * requesting assembly.
 */
using System;
using System.IO;
using System.Reflection;

public static class AssemblyResolver
{
	/// <summary>
	/// Searches only assemblies already loaded in the AppDomain and loads nothing; for
	/// "App.resources" it returns the loaded assembly named "App", or null if there is none.
	/// </summary>
	private static Assembly FindMainAssembly(AssemblyName assemblyName)
	{
		if (assemblyName == null)
		{
			throw new ArgumentNullException("assemblyName");
		}
		if (!assemblyName.Name.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase))
		{
			throw new ArgumentException("assemblyName");
		}
		Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
		// 10 is the length of ".resources", whose presence the check above guarantees.
		string name = assemblyName.Name.Substring(0, assemblyName.Name.Length - 10);
		foreach (Assembly assembly in assemblies)
		{
			if (assembly.GetName().Name == name)
			{
				return assembly;
			}
		}
		return null;
	}

	/// <summary>
	/// Tries the requested culture first, then each parent culture, with resource names such as
	/// "App.de-DE.resources" and then "App.de.resources". Returns null when the name or its culture
	/// is null, when no assembly can be found to search, or when the chain reaches a culture whose
	/// parent name is empty.
	/// </summary>
	private static Assembly LoadSatelliteAssembly(AssemblyName assemblyName, Assembly requestingAssembly)
	{
		if (assemblyName != null && assemblyName.CultureInfo != null)
		{
			Assembly assembly;
			for (;;)
			{
				// The name is known to end in ".resources" because OnAssemblyResolve filters on
				// that before calling.
				string name = assemblyName.Name.Substring(0, assemblyName.Name.Length - 10);
				string resourceName = string.Format("{0}.{1}.resources", name, assemblyName.CultureInfo.Name);
				assembly = requestingAssembly ?? FindMainAssembly(assemblyName);
				if (assembly == null)
				{
					break;
				}
				using (Stream manifestResourceStream = assembly.GetManifestResourceStream(resourceName))
				{
					if (manifestResourceStream != null)
					{
						// The resource is read into a buffer sized to the stream length, and the
						// assembly is loaded from those bytes.
						byte[] bytes = new byte[manifestResourceStream.Length];
						manifestResourceStream.Read(bytes, 0, bytes.Length);
						return Assembly.Load(bytes);
					}
				}
				string parentCulture = assemblyName.CultureInfo.Parent.Name;
				if (string.IsNullOrEmpty(parentCulture))
				{
					return null;
				}
				// Swaps the "Culture=" part of the full name for the parent culture, so the next
				// pass looks for the parent's resource.
				assemblyName = new AssemblyName(assemblyName.FullName.Replace(string.Format("Culture={0}", assemblyName.CultureInfo.Name), string.Format("Culture={0}", parentCulture)));
			}
			return assembly;
		}
		return null;
	}

	private static bool IsResourceAssembly(AssemblyName assemblyName)
	{
		return assemblyName.Name.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase);
	}

	/// <summary>
	/// Returning null for non-resource names leaves those requests to other handlers or to the
	/// normal load failure.
	/// </summary>
	internal static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
	{
		AssemblyName assemblyName = new AssemblyName(args.Name);
		if (!AssemblyResolver.IsResourceAssembly(assemblyName))
		{
			return null;
		}
		return AssemblyResolver.LoadSatelliteAssembly(assemblyName, args.RequestingAssembly);
	}

	/// <summary>
	/// Each call adds the handler again, because += on an event does not skip duplicates.
	/// </summary>
	public static void RegisterAssemblyResolver()
	{
		AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolver.OnAssemblyResolve;
	}
}
