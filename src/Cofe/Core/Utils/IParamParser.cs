/*
 * Service contract that turns a string-to-string dictionary into one string and back, and exposes
 * the property serializer it is paired with.
 */
using System.Collections.Generic;

namespace Cofe.Core.Utils;

public interface IParamParser : ICofeService
{
    public IPropertySerializer Serializer { get; }

    public string DictionaryToString(Dictionary<string, string> paramDic);
    public Dictionary<string, string> StringToDictionary(string paramString);
}
