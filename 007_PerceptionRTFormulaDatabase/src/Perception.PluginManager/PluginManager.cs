using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Perception.PluginManager
{
	/// <summary>
	/// Finds the classes that implement T in plug-in assemblies (the files of a folder that match
	/// SearchPattern, or files loaded one by one) and creates them.
	/// An assembly is taken only if AssemblyCheckNeeded (when set) accepts it and, when
	/// PublicKeyCheckNeeded answers yes, if it is signed with the key of the assembly that declares T.
	/// </summary>
	public class PluginManager<T> where T : class
	{
		private readonly string m_Folder;
		private readonly List<Assembly> m_Assemblies = new List<Assembly>();

		public PluginManager(string folder)
		{
			m_Folder = folder;
			SearchPattern = "*.dll";
		}

		/// <summary>Loading into a separate application domain is not done; plug-ins load into this one.</summary>
		public bool UseAppDomain { get; set; }

		public string SearchPattern { get; set; }

		public Delegates.BoolDelegate PublicKeyCheckNeeded { get; set; }

		public Delegates.BoolDelegate AssemblyCheckNeeded { get; set; }

		/// <summary>Loads the folder's files that match SearchPattern.</summary>
		public void Start()
		{
			if (string.IsNullOrEmpty(m_Folder) || !Directory.Exists(m_Folder))
				return;
			foreach (string file in Directory.GetFiles(m_Folder, SearchPattern))
				LoadAssembly(file);
		}

		public bool LoadAssembly(string fileName)
		{
			try
			{
				Assembly assembly = Assembly.LoadFrom(fileName);
				lock (m_Assemblies)
				{
					if (m_Assemblies.Contains(assembly))
						return true;
				}
				if (PublicKeyCheckNeeded != null && PublicKeyCheckNeeded(assembly) && !HasPluginKey(assembly))
					return false;
				if (AssemblyCheckNeeded != null && !AssemblyCheckNeeded(assembly))
					return false;
				lock (m_Assemblies)
				{
					m_Assemblies.Add(assembly);
				}
				return true;
			}
			catch (Exception ex) when (ex is IOException || ex is BadImageFormatException || ex is System.Security.SecurityException)
			{
				return false;
			}
		}

		private static bool HasPluginKey(Assembly assembly)
		{
			byte[] expected = typeof(T).Assembly.GetName().GetPublicKeyToken() ?? new byte[0];
			byte[] actual = assembly.GetName().GetPublicKeyToken() ?? new byte[0];
			return expected.SequenceEqual(actual);
		}

		/// <summary>Creates one object of each public class implementing T (with a public parameterless constructor) that filter accepts.</summary>
		public ReadOnlyCollection<T> CreateAll(Func<Type, bool> filter)
		{
			List<Assembly> assemblies;
			lock (m_Assemblies)
			{
				assemblies = new List<Assembly>(m_Assemblies);
			}
			List<T> plugins = new List<T>();
			foreach (Assembly assembly in assemblies)
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException ex)
				{
					types = ex.Types.Where(t => t != null).ToArray();
				}
				foreach (Type type in types)
				{
					if (!type.IsPublic || type.IsAbstract || !typeof(T).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
						continue;
					if (filter != null && !filter(type))
						continue;
					plugins.Add((T)Activator.CreateInstance(type));
				}
			}
			return new ReadOnlyCollection<T>(plugins);
		}
	}
}
