/*
 * Callback that supplies a fresh ContentPage when the current one is full.
 */
namespace ZalsaNix;

public delegate ContentPage CreateNewPageEvent();
