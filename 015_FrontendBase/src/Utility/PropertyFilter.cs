/*
 * Gives each Type a cached, read-only collection of property descriptors, each wrapped in
 * CustomPropertyDescriptor. The wrapper forwards every member to the original descriptor except
 * DisplayName, where two specific display names are replaced by localized resource text. Later
 * calls for the same Type return the collection built on the first call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VM.Utility;

namespace Frontend.Base.Utility
{
    static class PropertyFilter
    {
	    private static readonly Dictionary<Type, PropertyDescriptorCollection> PropertyDescriptorCollections =
		    new Dictionary<Type, PropertyDescriptorCollection>();
	    // ReSharper disable once CodeAnnotationAnalyzer
	    public static PropertyDescriptorCollection Properties(this Type type)
	    {
		    PropertyDescriptorCollection result;
		    // A cache hit returns the wrapped collection built earlier without calling
		    // TypeDescriptor again.
		    if (PropertyDescriptorCollections.TryGetValue(type, out result)) return result;

			result=TypeDescriptor.GetProperties(type);
		    // The collection is created read-only, so callers cannot add or remove descriptors in
		    // the cached copy.
		    PropertyDescriptorCollections.Add(type,
			    new PropertyDescriptorCollection(result.Cast<PropertyDescriptor>().Select(p => new CustomPropertyDescriptor(p)).ToArray(), true));

		    return PropertyDescriptorCollections[type];
	    }
    }

    class CustomPropertyDescriptor:PropertyDescriptor
    {
	    private readonly PropertyDescriptor _baseDescriptor;

	    /// <summary>
	    /// The base gets only the name and null attributes, because Attributes is overridden below
	    /// to return the wrapped descriptor's attributes.
	    /// </summary>
	    public CustomPropertyDescriptor(PropertyDescriptor baseDescriptor):base(baseDescriptor.Name,null)
	    {
	        _baseDescriptor = baseDescriptor;
	    }

	    public override AttributeCollection Attributes => _baseDescriptor.Attributes;

	    public override Type ComponentType => _baseDescriptor.ComponentType;

	    public override string DisplayName
	    {
		    get
		    {
			    string metaName = _baseDescriptor.DisplayName;
			    // Only these two display names are localized; the second is looked up under a
			    // different resource key than its own text, and every other name passes through
			    // unchanged.
			    if (metaName == "名称")
			    {
				    return ResourceHelper.FindResoure("名称");
			    }
			    else if (metaName == "是否显示")
				    return ResourceHelper.FindResoure("可见性");
			    else
				    return _baseDescriptor.DisplayName;

		    }
	    }

       

	    public override TypeConverter Converter => _baseDescriptor.Converter;

	    public override string Category => _baseDescriptor.Category;

	    public override string Description => _baseDescriptor.Description;

	    public override bool IsReadOnly => _baseDescriptor.IsReadOnly;

	    public override string Name => _baseDescriptor.Name;

	    public override Type PropertyType => _baseDescriptor.PropertyType;

	    public override bool CanResetValue(object component)
	    {
		    return _baseDescriptor.CanResetValue(component);
	    }

	    /// <summary>
	    /// Reading and writing values go straight to the wrapped descriptor, so the wrapper changes
	    /// only what is displayed.
	    /// </summary>
	    public override object GetValue(object component)
	    {
		    return _baseDescriptor.GetValue(component);
	    }

	    public override void ResetValue(object component)
	    {
		    _baseDescriptor.ResetValue(component);
	    }

	    public override bool ShouldSerializeValue(object component)
	    {
		    return _baseDescriptor.ShouldSerializeValue(component);
	    }

	    public override void SetValue(object component, object value)
	    {
		    _baseDescriptor.SetValue(component, value);
		}
	}
}
