/*
 * Scans assemblies for public concrete types implementing any of five interfaces, filing each one
 * in a KindIndex for that kind, numbered 1 to 5, so FindTypeByKind can resolve a name to a
 * TypeBinding. IndexAssembly caches one AWh per lower-cased assembly full name, and only the first
 * call for an assembly scans its types; FindAssembly reads that cache. ResourceMessages swaps
 * known English error texts for Japanese when the culture is Localizer.JapaneseCulture, and builds
 * DetailedExceptions through Localizer.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Security.Permissions;
using SqlFunctions;
using corebl = evdefen.core.Publics;
using evdefen.phdbrdgcore;

namespace SqlFunctions
{
    internal sealed class TypeRegistry
    {
        /// <summary>
        /// Holds AWh entries keyed by lower-cased assembly full name, and is read and written only
        /// under syncLock.
        /// </summary>
        System.Collections.Hashtable assemblies = new System.Collections.Hashtable();
        private object syncLock = new object();
        /// <summary>
        /// Each index receives its kind number, which is passed to NormalizeFormatterName when keys
        /// are built. FindTypeByKind uses the same numbers to pick an index.
        /// </summary>
        private KindIndex queryBuilders = new KindIndex(1);
        private KindIndex attributeFormatters = new KindIndex(2);
        private KindIndex formatters = new KindIndex(3);
        private KindIndex displayFormatters = new KindIndex(4);
        private KindIndex metaProviders = new KindIndex(5);
        private ErrorLogger logger = null;
#region MBM methods
        public TypeRegistry(ErrorLogger errorLogger)
        {
            logger = errorLogger;
        }

        /// <summary>
        /// The lookup and insert run under syncLock, so one caller creates the entry for a given
        /// assembly, while the type scan runs after the lock is released. A repeat call returns the
        /// cached entry without registering anything again.
        /// </summary>
        public AWh IndexAssembly(System.Reflection.Assembly assembly)
        {
            AWh entry;
            {
                lock (syncLock)
                {
                    entry = ((AWh)(assemblies[assembly.FullName.ToLower()]));
                    if ((entry != null))
                    {
                        return entry;
                    }
                    entry = new AWh(assembly);
                    assemblies[assembly.FullName.ToLower()] = entry;
                }
            }
            System.Type queryBuilderType = typeof(IQueryBuilder);
            System.Type attributeFormatterType = typeof(IAttributeFormatter);
            System.Type formatterType = typeof(IFormatter2);
            System.Type displayFormatterType = typeof(IDisplayFormatter);
            System.Type metaProviderType = typeof(IMetaProvider);
            Type[] types = new Type[0];
            try
            {
                types = assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException rtle)
            {
                // When some types fail to load, the exception still lists those that loaded, with
                // null in place of the rest; the nulls are skipped below.
                types = rtle.Types;
            }
            foreach (Type type in types)
            {
                if ((type == null))
                {
                    continue;
                }
                if (((((type.IsPublic == true)
                            && (type.IsAbstract == false))
                            && (type.IsInterface == false)) == false))
                {
                    continue;
                }
                // One binding with only TargetType set is shared by every kind the type matches. A
                // type implementing both IQueryBuilder and IFormatter2 lands in queryBuilders and
                // formatters, and gets entry.t calls with 1 and 3.
                TypeBinding binding = new TypeBinding();
                binding.TargetType = type;
                if ((queryBuilderType.IsAssignableFrom(binding.TargetType) == true))
                {
                    this.Register(binding, queryBuilders);
                    entry.t(binding.TargetType, 1);
                }
                if ((attributeFormatterType.IsAssignableFrom(binding.TargetType) == true))
                {
                    this.Register(binding, attributeFormatters);
                    entry.t(binding.TargetType, 2);
                }
                if ((formatterType.IsAssignableFrom(binding.TargetType) == true))
                {
                    this.Register(binding, formatters);
                    entry.t(binding.TargetType, 3);
                }
                if ((displayFormatterType.IsAssignableFrom(binding.TargetType) == true))
                {
                    this.Register(binding, displayFormatters);
                    entry.t(binding.TargetType, 4);
                }
                if ((metaProviderType.IsAssignableFrom(binding.TargetType) == true))
                {
                    this.Register(binding, metaProviders);
                    entry.t(binding.TargetType, 5);
                }
            }
            return entry;
        }

        public AWh FindAssembly(string name)
        {
            // The name goes through AssemblyName so its FullName has the same form as the keys
            // IndexAssembly stores. An assembly that was never indexed gives null.
            System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName(name);
            {
                lock (syncLock)
                {
                    return ((AWh)(assemblies[assemblyName.FullName.ToLower()]));
                }
            }
        }

        /// <summary>
        /// Kinds 1 to 5 map to the indexes that IndexAssembly filled; any other kind returns null.
        /// </summary>
        public TypeBinding FindTypeByKind(string name, int kind)
        {
            switch (kind)
            {
                case 1:
                {
                    return this.FindFirst(name, this.queryBuilders);
                }
                case 2:
                {
                    return this.FindFirst(name, this.attributeFormatters);
                }
                case 3:
                {
                    return this.FindFirst(name, this.formatters);
                }
                case 4:
                {
                    return this.FindFirst(name, this.displayFormatters);
                }
                case 5:
                {
                    return this.FindFirst(name, this.metaProviders);
                }
                default:
                {
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Lookup is an exact, case-sensitive match on the key text. The earliest binding added
        /// under the key is returned, and a missing or empty list gives null.
        /// </summary>
        private TypeBinding FindFirst(string name, KindIndex index)
        {
            {
                lock (index.GetSyncLock())
                {
                    System.Collections.Generic.IList<TypeBinding> bindings = index.Lookup(name);
                    if (((bindings == null)
                                || (bindings.Count == 0)))
                    {
                        return null;
                    }
                    return bindings[0];
                }
            }
        }

        /// <summary>
        /// Exceptions from AddEntry are swallowed, so one failing type does not stop the assembly
        /// scan. Such a binding may be filed under some of its keys and not others.
        /// </summary>
        private void Register(TypeBinding binding, KindIndex index)
        {
            {
                lock (index.GetSyncLock())
                {
                    try
                    {
                        index.AddEntry(binding);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
#endregion
#region inner classes
        /// <summary>
        /// Maps name keys to lists of bindings in insertion order. FindFirst and Register hold
        /// GetSyncLock around every read and write.
        /// </summary>
        class KindIndex
        {
            private System.Collections.Hashtable entries = new System.Collections.Hashtable();
            private object syncLock = new object();
            private int kind;
    #region inner class methods
            public KindIndex(int kind)
            {
                this.kind = kind;
            }

            /// <summary>
            /// Each type is filed under its FullName and under the normalized Namespace.Name form.
            /// For a nested type N.Outer+Inner the two keys start from "N.Outer+Inner" and
            /// "N.Inner", and a type with no namespace gives ".Name". When both Label and Qualifier
            /// are set, the name built from them and its normalized form are added as well. If two
            /// keys coincide, the binding is listed twice under that key.
            /// </summary>
            public void AddEntry(TypeBinding binding)
            {
                if ((binding.TargetType != null))
                {
                    string fullName = binding.TargetType.FullName;
                    string typeNamespace = binding.TargetType.Namespace;
                    this.AddToKey(fullName, binding);
                    string normalized = SqlFunctions.MelmeTroUtils.NormalizeFormatterName((typeNamespace + ("." + binding.TargetType.Name)), kind);
                    this.AddToKey(normalized, binding);
                }
                if (((binding.Label != null)
                            && (binding.Qualifier != null)))
                {
                    string qualifiedName = SqlFunctions.MelmeTroUtils.ReplaceMirorelExtension(binding.Qualifier, binding.Label);
                    this.AddToKey(qualifiedName, binding);
                    string normalized = SqlFunctions.MelmeTroUtils.NormalizeFormatterName(qualifiedName, kind);
                    this.AddToKey(normalized, binding);
                }
            }

            public System.Collections.Generic.IList<TypeBinding> Lookup(string key)
            {
                System.Collections.Generic.IList<TypeBinding> bindings = this.Get(key);
                return bindings;
            }

            /// <summary>
            /// Creates and stores the list on first use of a key, then appends the binding.
            /// </summary>
            private void AddToKey(string key, TypeBinding binding)
            {
                System.Collections.Generic.IList<TypeBinding> bindings = this.Get(key);
                if ((bindings == null))
                {
                    bindings = new System.Collections.Generic.List<TypeBinding>();
                    entries[key] = bindings;
                }
                bindings.Add(binding);
            }

            private System.Collections.Generic.IList<TypeBinding> Get(string key)
            {
                System.Collections.Generic.IList<TypeBinding> bindings = ((System.Collections.Generic.IList<TypeBinding>)(entries[key]));
                return bindings;
            }

            public object GetSyncLock()
            {
                return syncLock;
            }
    #endregion
        }
#endregion
    }

    /// <summary>
    /// Implements ITextTransform as a lookup from exact English message text to a Japanese version.
    /// </summary>
    internal sealed class ResourceMessages : ITextTransform
    {
#region MBM fields
        TypedHashtable<string, string> translations = null;
#endregion
#region MBM properties
        /// <summary>
        /// The shared instance that CreateError passes to Localizer.
        /// </summary>
        public static ResourceMessages Instance = new ResourceMessages();
#endregion
#region MBM methods
        protected internal ResourceMessages()
        {
            translations = new TypedHashtable<string, string>();
            translations.SetItem("The inputs could not be processed. An invalid attribute name \'{0}\' was used.", "入力値は処理できませんでした。無効な属性名\'{0}\'が使用されました。");
            // This key and the one three lines below differ only by an apostrophe after {1}, and
            // both map to the same translation, so either wording is matched.
            translations.SetItem("The operation {0} expects one of the following as a value for the attribute {1}\'. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");
            translations.SetItem("The operation {0} expects a single value for the attribute {1}. More than one value was provided.", "操作{0}は、属性{1}のために1つのみの値を必要とします。1つ以上の値が指定されました。");
            translations.SetItem("The attribute {0} is required by {1}.", "{1}は、属性{0}を必要とします。");
            translations.SetItem("The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");
            translations.SetItem("At least one attribute matching {0} is required to call the operation {1}.", "操作{1}を呼び出すには、{0}に一致する最低1つの属性が必要です。");
            translations.SetItem("Trying to access an array as a value. Please use name# to get the count, or name#1 to reference a value.", "値として配列にアクセスしようとしています。カウントを取得するにはname#を使用し、または値を参照するにはname#1を使用してください。");
            translations.SetItem("Trying to access the value of an attribute that does not exist.", "存在していない属性の値にアクセスしようとしています。");
        }

        /// <summary>
        /// culture must not be null, because Equals is called on it. Other cultures, and messages
        /// missing from the table, come back unchanged, and matching is on the whole text.
        /// </summary>
        public string Localize(string culture, string message)
        {
            string result = message;
            if (culture.Equals(Localizer.JapaneseCulture))
            {
                string translated = translations.GetItem(message);
                if ((translated != null))
                {
                    result = translated;
                }
            }
            return result;
        }

        /// <summary>
        /// Delegates to Localizer.CreateMessage, passing Instance as the transform along with
        /// culture, message and args.
        /// </summary>
        public static DetailedException CreateError(string culture, string message, params object[] args)
        {
            DetailedException error = SqlFunctions.Localizer.CreateMessage(Instance, culture, message, args);
            return error;
        }
#endregion
    }
}
