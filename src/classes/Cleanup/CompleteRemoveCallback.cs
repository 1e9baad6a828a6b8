/*
 * Delegate that reports a removal's error text, a success flag, and a stack of string and flag
 * pairs.
 */
using System;
using System.Collections.Generic;

namespace DD.classes.Cleanup
{
    public delegate void CompleteRemoveCallback(string error, bool success, Stack<Tuple<string, bool>> files);
}
