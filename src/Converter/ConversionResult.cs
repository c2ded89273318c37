/*
 * Pairs an optional converted document geometry with a flag saying whether the conversion
 * succeeded.
 */
using Chonk.DocumentGeometries;

namespace Converter;

internal class ConversionResult
{
    internal ConversionResult(IDocumentGeometry? documentGeometry, bool valid)
    {
        DocumentGeometry = documentGeometry;
        Valid = valid;
    }

    internal IDocumentGeometry? DocumentGeometry { get; }
    internal bool Valid { get; }
}
