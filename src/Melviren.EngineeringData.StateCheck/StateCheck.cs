/*
 * Produces an object's state by asking state identifiers, loaded as plugins through
 * EngineeringData.config beside this assembly, and records each result in ResultCache. The
 * identifier list is built lazily on the first GetState call. Identifiers are asked in
 * configuration order, and the first one that supports the object and returns a non-Pass state
 * decides. Otherwise, or when the configuration cannot be read, the result is Pass with an empty
 * message.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Reflection;
using System.Xml;

using Melmedex.EngineeringData.Core;
using Melmedex.EngineeringData.Material;

namespace Melmedex.EngineeringData.State
{
	/// <summary>
	/// This static class is used to return a state for an object.
    /// 
    /// The state information is read from the config file, and provides plugin support to return a state.
    /// 
    /// Objects that have a GetState function will call this GetState when requested.
    /// Cached states are stored for given objects.
	/// </summary>
    internal class StateCheck
    {
        internal static readonly EDState NullState = new EDState(EnumState.Pass, "");

        internal static List<IStateIdentifier> identifiers;

        public static IState GetState(object edObject) 
        {

            // InitializeIdentifier assigns an empty list before reading the file, so after a
            // failed load identifiers is non-null, and later calls skip this branch, loop over no
            // identifiers and return Pass.
            if (identifiers == null && InitializeIdentifier() == false)
            {
                ResultCache.LogValidation(edObject, NullState); // Log validation result
                return NullState;
            }

            bool supported = false;
            foreach (IStateIdentifier identifier in identifiers)
            {
               IState state = identifier.CheckState(edObject, out supported);

               // A Pass, a null state or an unsupported object lets the next identifier decide.
               if (supported && state != null && state.State != EnumState.Pass)
               {
                   ResultCache.LogValidation(edObject, state); // Log validation result
                   return state;
               }
            }

            EDState edStateNoMessage = new EDState(EnumState.Pass, String.Empty);

            ResultCache.LogValidation(edObject, edStateNoMessage); // Log validation result

            return edStateNoMessage;
        }

        private static bool InitializeIdentifier()
        {
            // Initialize the identifier list

            identifiers = new List<IStateIdentifier>();
            string configFilePath = "";
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            xmlDocument.XmlResolver = null;
            try
            {
                string libAssemblyFolder = System.IO.Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
                char ch = System.IO.Path.DirectorySeparatorChar;
                configFilePath = libAssemblyFolder + ch + "EngineeringData.config";

                if (!File.Exists(configFilePath)) return false;

                xmlDocument.Load(configFilePath);
            }
            catch (Exception)
            {
                return false;
            }

            XmlElement xmlEngineeringDataElement = xmlDocument.DocumentElement;
            if (xmlEngineeringDataElement == null || xmlEngineeringDataElement.Name != "EngineeringData") return false;

            XmlNode xmlStateCheckNode = xmlEngineeringDataElement.SelectSingleNode("StateCheck");
            if (xmlStateCheckNode == null) return false;

            // Expected shape: an EngineeringData root holding StateCheck, whose StateIdentifier
            // children have enabled="true" (matched exactly), an assembly file name resolved in
            // this assembly's folder, and a full class name.
            XmlNodeList xmlStateIdentifierList = xmlStateCheckNode.SelectNodes("StateIdentifier[@enabled=\"true\"]");

            foreach (XmlNode node in xmlStateIdentifierList)
            {
                if (node.Attributes["assembly"] != null && node.Attributes["class"] != null)
                {
                    string libAssemblyFolder = System.IO.Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
                    char ch = System.IO.Path.DirectorySeparatorChar;
                    Assembly plugInAssembly = null;
                    try
                    {
                        plugInAssembly = Assembly.LoadFrom(libAssemblyFolder + ch + node.Attributes["assembly"].Value);
                    }
                    catch (Exception)
                    {
                    }
                    // Plugins whose assembly fails to load, or whose class cannot be created or is
                    // not an IStateIdentifier, are skipped silently; the method returns true even
                    // when none were added.
                    if (plugInAssembly == null) continue;

                    try
                    {
                        IStateIdentifier instance = plugInAssembly.CreateInstance(node.Attributes["class"].Value) as IStateIdentifier;
                        if (instance != null) identifiers.Add(instance);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return true;
         }

    }
}
