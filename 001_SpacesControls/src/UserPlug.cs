/*
 * Finds plug-in controls in the DLLs under Globals.PlugsPath and creates them by name. LoadPlugs
 * scans each assembly for WebControl subclasses and caches a dictionary from lowercased plug name
 * to type under "myblog_Plug" in HttpRuntime.Cache. Both LoadPlug overloads build that cache when
 * it is absent, then construct the requested type. RemovePlugCache drops the entry so the next
 * lookup rescans. GetPlugModules rescans the files on its own to describe each plug-in as a
 * Module.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Reflection;
using System.Data.Common;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

namespace Spaces.Controls
{
    public abstract class UserPlug
    {
        /// <summary>
        /// Keys are stored lowercased and the dictionary compares case-sensitively, so className
        /// must already be lowercase: "clock" matches but "Clock" does not. The type needs a
        /// parameterless constructor. The method returns null when the name is unknown or the
        /// object is not a Control.
        /// </summary>
        public static Control LoadPlug(string className)
        {
            Dictionary<string, Type> plugDictionary = (Dictionary<string, Type>)System.Web.HttpRuntime.Cache["myblog_Plug"];
            if (plugDictionary == null)
            {
                LoadPlugs();
                plugDictionary = System.Web.HttpRuntime.Cache["myblog_Plug"] as Dictionary<string, Type>;
            }

            if (plugDictionary != null && plugDictionary.ContainsKey(className) && plugDictionary[className] != null)
            {
                Type plugType = plugDictionary[className];
                plugType.GetConstructor(System.Type.EmptyTypes).Invoke(null);
                return plugType.GetConstructor(System.Type.EmptyTypes).Invoke(null) as Control;
            }
            return null;
        }

        /// <summary>
        /// The constructor is matched only by count, as one string parameter per argument. For
        /// example, two args select ctor(string, string) whatever their runtime types are. It
        /// returns null when no such constructor exists.
        /// </summary>
        public static Control LoadPlug(string className, params object[] args)
        {
            Dictionary<string, Type> aDictionary = (Dictionary<string, Type>)System.Web.HttpRuntime.Cache["myblog_Plug"];
            if (aDictionary == null)
            {
                LoadPlugs();
                aDictionary = System.Web.HttpRuntime.Cache["myblog_Plug"] as Dictionary<string, Type>;
            }

            if (aDictionary != null && aDictionary.ContainsKey(className) && aDictionary[className] != null)
            {
                Type aPlugType = aDictionary[className];
                Type[] conArgs = new Type[args.Length];

                for (int i = 0; i < conArgs.Length; i++)
                {
                    conArgs[i] = typeof(string);
                }
                if (aPlugType.GetConstructor(conArgs) != null)
                {
                    return aPlugType.GetConstructor(conArgs).Invoke(args) as Control;
                }
            }
            return null;
        }

        public static void RemovePlugCache()
        {
            System.Web.HttpRuntime.Cache.Remove("myblog_Plug");
        }

        /// <summary>
        /// The same dictionary instance is reinserted after each assembly, so the cache ends up
        /// holding types from every file. A WebControl subclass without exactly one PlugAttribute
        /// throws, which stops the scan. The cache then holds only what earlier files added.
        /// </summary>
        static void LoadPlugs()
        {
            string[] filenames = Directory.GetFiles(Globals.PlugsPath, "*.dll");// 查找dll中的所有组件
            System.Web.Caching.Cache aCache = System.Web.HttpRuntime.Cache;

            Dictionary<string, Type> aHashtable = new Dictionary<string, Type>();

            foreach (string filename in filenames)
            {
                try
                {
                    Assembly aAssembly = System.Reflection.Assembly.LoadFrom(filename);
                    Type[] aTypes = aAssembly.GetTypes();

                    foreach (Type aType in aTypes)
                    {
                        if (aType.IsSubclassOf(typeof(WebControl)))
                        {
                            if (aType.GetCustomAttributes(typeof(PlugAttribute), false).Length != 1)
                            {
                                throw new PlugException(PlugExceptionType.PlugDisplayNameNotFound, aType);
                            }
                            PlugAttribute aPlugAttribute = (PlugAttribute)Attribute.GetCustomAttribute(aType, typeof(PlugAttribute));
                            // When two plug-ins share a name after lowercasing, the first one
                            // found is kept and the later one is ignored.
                            if (aPlugAttribute != null && aPlugAttribute.Name != null && !aHashtable.ContainsKey(aPlugAttribute.Name.ToLower()))
                            {
                                aHashtable.Add(aPlugAttribute.Name.ToLower(), aType);
                            }
                        }
                    }
                    aCache.Insert("myblog_Plug", aHashtable);

                }
                catch (PlugException pe)
                {
                    throw pe;
                }
                catch (Exception err)
                {
                    throw err;
                }
            }
        }

        /// <summary>
        /// This method does not use the cache and does not require the attribute: WebControl
        /// subclasses without one are skipped, not rejected. Duplicate names are all listed, each
        /// marked removable, with the source DLL's file name added to the description.
        /// </summary>
        public static List<Module> GetPlugModules()
        {
            List<Module> aList = new List<Module>();
            string[] filenames = Directory.GetFiles(Globals.PlugsPath, "*.dll");// 查找dll中的所有组件
            foreach (string filename in filenames)
            {
                try
                {
                    Assembly aAssembly = System.Reflection.Assembly.LoadFrom(filename);
                    Type[] aTypes = aAssembly.GetTypes();
                    Module module;

                    foreach (Type aType in aTypes)
                    {
                        // A fresh Module is created for each type, but only types carrying
                        // PlugAttribute are added to the list.
                        module = new Module();
                        if (aType.IsSubclassOf(typeof(WebControl)))
                        {
                            PlugAttribute aPlugAttribute = (PlugAttribute)Attribute.GetCustomAttribute(aType, typeof(PlugAttribute));
                            if (aPlugAttribute != null)
                            {
                                module.Name = aPlugAttribute.Name;
                                module.Title = aPlugAttribute.Title;
                                module.Description = aPlugAttribute.Description + " <br> " + Globals.Text["Plug_From"] + Path.GetFileName(filename);
                                module.EnableRemove = true;
                                aList.Add(module);
                            }
                        }
                    }
                }
                catch (PlugException pe)
                {
                    throw pe;
                }
                catch (Exception err)
                {
                    throw err;
                }
            }
            return aList;
        }
    }

}
