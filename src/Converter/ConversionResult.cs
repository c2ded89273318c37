using Chonk.DocumentGeometries;

namespace Converter;

internal class ConversionResult
{
    internal ConversionResult(IDocumentGeometry? iDocumentGeometry, bool valid)
    {
        IDocumentGeometry = iDocumentGeometry;
        Valid = valid;
    }

    internal IDocumentGeometry? IDocumentGeometry { get; }
    internal bool Valid { get; }
}
