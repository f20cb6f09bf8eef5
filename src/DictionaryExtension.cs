/// <summary>
/// Returns a dictionary's value for a key, or the given fallback only when the key is absent; a
/// stored null is returned as is.
/// </summary>
public static class DictionaryExtension
{
    public static TValue ValueOrDefault<TKey, TValue>(this System.Collections.Generic.Dictionary<TKey, TValue> dictionary,
        TKey key,
        TValue defaultValue)
    {
        TValue value;
        return dictionary.TryGetValue(key, out value) ? value : defaultValue;
    }
}
