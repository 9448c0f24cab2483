/*
 * A Json.NET contract resolver that leaves out of serialization every property whose JSON name
 * equals the name given at construction.
 */
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

public class DynamicContractResolver : DefaultContractResolver
{
    private readonly string _propertyName;

    public DynamicContractResolver(string propertyName)
    {
        _propertyName = propertyName;
    }

    protected override IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(Type type, Newtonsoft.Json.MemberSerialization memberSerialization)
    {
        // The comparison uses the resolved JSON name and is exact and case-sensitive; every
        // matching property is removed.
        return base.CreateProperties(type, memberSerialization).Where(p => p.PropertyName != _propertyName).ToList();
    }
}
