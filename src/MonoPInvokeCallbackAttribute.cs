/*
 * Custom attribute taking a Type argument that it does not store.
 */
using System;

public sealed class MonoPInvokeCallbackAttribute : Attribute {
    public MonoPInvokeCallbackAttribute(Type type) {
    }
}
