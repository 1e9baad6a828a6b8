/*
 * Contract for turning a sequence of name and value string pairs into one string and parsing such
 * a string back into pairs.
 */
using System;
using System.Collections.Generic;

namespace Cofe.Core.Utils;

public interface IPropertySerializer
{
    public string PropertyToString(IEnumerable<Tuple<string, string>> properties);
    public IEnumerable<Tuple<string, string>> StringToProperty(string propertyString);
}
