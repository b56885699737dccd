using AbFlexTrans;
using System;

namespace WashAndGo.Api
{
    /// <summary>
    /// Delegate for getting the currently selected UI language
    /// </summary>
    public delegate LanguageInfo LanguageCallBack();
}
