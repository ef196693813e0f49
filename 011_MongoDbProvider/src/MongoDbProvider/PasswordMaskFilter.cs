/*
 * Reveals or masks password properties in a PropertyGrid without changing the selected object.
 * PasswordMaskFilter maps any PasswordPropertyTextAttribute to the shared Yes or No instance
 * according to ShowPassword, and returns every other attribute unchanged. PropertyEntryPatcher
 * reads the grid's private currentPropEntries by reflection, walks each entry and its child
 * entries recursively, and overwrites each entry's attribute array in place with the mapper's
 * results. The owner must set ShowPassword before calling RefreshEntries, and only entries that
 * exist at that moment are changed.
 */
namespace MongoDbProvider
{
    using Forms = System.Windows.Forms;

    /// <summary>
    /// Attribute filter that hides or reveals password properties.
    /// </summary>
    internal sealed class PasswordMaskFilter : IAttributeMapper
    {
        /// <summary>
        /// A public field read on each FilterAttribute call; false masks passwords.
        /// </summary>
        public bool ShowPassword = false;

        /// <summary>
        /// Constructs an instance of a PasswordMaskFilter.
        /// </summary>
        public PasswordMaskFilter()
        {
            ShowPassword = false;
        }

        /// <summary>
        /// Maps a password attribute according to the password visibility.
        /// </summary>
        public System.Attribute FilterAttribute(System.Attribute attribute)
        {
            System.Attribute result;
            // A null attribute fails this test and is returned as null. Example: with ShowPassword
            // true, PasswordPropertyText(true) becomes PasswordPropertyTextAttribute.No and the
            // value is shown in plain text.
            if (attribute is global::System.ComponentModel.PasswordPropertyTextAttribute)
            {
                if (ShowPassword)
                {
                    result = global::System.ComponentModel.PasswordPropertyTextAttribute.No;
                }
                else
                {
                    result = global::System.ComponentModel.PasswordPropertyTextAttribute.Yes;
                }
            }
            else
            {
                result = attribute;
            }
            return result;
        }
    }

    /// <summary>
    /// Applies an attribute mapper to the property entries of a property grid.
    /// </summary>
    internal sealed class PropertyEntryPatcher
    {
        private Forms::PropertyGrid m_propertyGrid;
        private IAttributeMapper m_mapper;

        /// <summary>
        /// Constructs an instance of PropertyEntryPatcher.
        /// </summary>
        /// <param name="propertyGrid">The property grid.</param>
        /// <param name="observer">The mapper to apply.</param>
        public PropertyEntryPatcher(
                     Forms::PropertyGrid propertyGrid,
                     IAttributeMapper observer)
        {
            this.m_propertyGrid = propertyGrid;
            // The mapper is stored as given. A null mapper makes ConvertAttributes leave every
            // array unchanged.
            m_mapper = observer;
        }

        /// <summary>
        /// Converts the property set.
        /// </summary>
        public void RefreshEntries()
        {
            try
            {
                global::System.Reflection.FieldInfo fieldInfo = 
                        typeof(Forms::PropertyGrid).GetField(
                                "currentPropEntries", 
                                global::System.Reflection.BindingFlags.NonPublic | 
                                global::System.Reflection.BindingFlags.Instance
                        );

                // If the grid type lacks this private field, the method returns and nothing is
                // patched.
                if (fieldInfo == null)
                {
                    return;
                }

                System.Collections.ICollection collection = 
                        fieldInfo.GetValue(this.m_propertyGrid) as 
                                System.Collections.ICollection;

                if (collection == null)
                {
                    return;
                }

                // Any exception thrown by reflection or by the mapper is swallowed. Entries
                // patched before the failure stay patched, and the rest keep their attributes.
                this.ConvertEntries(collection);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Converts the property set.
        /// </summary>
        /// <param name="collection">The propertySet.</param>
        private void ConvertEntries(System.Collections.ICollection collection)
        {
            System.Collections.IEnumerator enumerator = collection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                object current = enumerator.Current;
                // Each entry is patched before its children, so every level of a nested property
                // is mapped.
                this.ConvertAttributes(current);
                System.Reflection.PropertyInfo propertyInfo = 
                        current.GetType().GetProperty(
                                "ChildCollection", 
                                global::System.Reflection.BindingFlags.NonPublic | 
                                global::System.Reflection.BindingFlags.Instance
                        );

                // Entries without a ChildCollection property or getter are skipped after their own
                // attributes are patched.
                if (propertyInfo == null)
                {
                    continue;
                }

                System.Reflection.MethodInfo methodInfo = propertyInfo.GetGetMethod(true);
                if (methodInfo == null)
                {
                    continue;
                }

                System.Collections.ICollection collection2 = 
                        methodInfo.Invoke(current, null) as 
                                System.Collections.ICollection;
                                
                if (collection2 != null)
                {
                    // Recursion depth equals the nesting depth of the properties.
                    this.ConvertEntries(collection2);
                }
            }
        }

        /// <summary>
        /// Converts the attribute collection.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void ConvertAttributes(object obj)
        {
            if (obj == null)
            {
                return;
            }

            // Each lookup below returns early when a member or value is missing, so an entry
            // without these members is left alone.
            System.Reflection.PropertyInfo propertyInfo = 
                    obj.GetType().GetProperty(
                            "Attributes",
                            global::System.Reflection.BindingFlags.NonPublic | 
                            global::System.Reflection.BindingFlags.Instance
                    );

            if (propertyInfo == null)
            {
                return;
            }

            System.Reflection.MethodInfo methodInfo = 
                    propertyInfo.GetGetMethod(true);
                    
            if (methodInfo == null)
            {
                return;
            }

            System.ComponentModel.AttributeCollection attributeCollection = 
                    methodInfo.Invoke(obj, null) 
                            as global::System.ComponentModel.AttributeCollection;
                            
            if (attributeCollection == null)
            {
                return;
            }

            System.Reflection.FieldInfo fieldInfo = 
                    typeof(System.ComponentModel.AttributeCollection)
                            .GetField(
                                    "_attributes", 
                                    global::System.Reflection.BindingFlags.NonPublic | 
                                    global::System.Reflection.BindingFlags.Instance
                            );

            if (fieldInfo == null)
            {
                return;
            }

            // GetValue returns the collection's own array reference. Writing into it changes the
            // attributes that collection reports without building a new collection.
            System.Attribute[] array = fieldInfo.GetValue(attributeCollection) as System.Attribute[];
                        
            if (array == null)
            {
                return;
            }

            for (int i = 0; i < array.Length; i++)
            {
                // Checked inside the loop, so a null mapper returns before the first write.
                if (this.m_mapper == null)
                {
                    return;
                }

                System.Attribute attribute = array[i];
                // The mapper's result replaces the element at the same index, keeping the array
                // length and the order of attributes.
                array[i] = this.m_mapper.FilterAttribute(attribute);
            }
        }
    }
}
