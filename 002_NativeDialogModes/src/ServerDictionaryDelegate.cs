/*
 * Callback type whose only argument is a string-to-string dictionary.
 */
using System.Collections.Generic;

public delegate void ServerDictionaryDelegate(Dictionary<string, string> outdict);
