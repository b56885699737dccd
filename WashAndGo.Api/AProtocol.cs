/*
 * Defines the base for protocol writers that render to a PDF file, translating resource keys
 * through a shared static callback.
 */
using System;

namespace WashAndGo.Api
{
    public abstract class AProtocol
    {
        public delegate String TranslateLanguageCallback(String ressource);

        public static TranslateLanguageCallback TranslateLanguageRessource;

        public abstract void Create(Uri pdfFile, String version);
    }
}
