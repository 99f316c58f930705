// Namespaces that some scripts import without using anything from them; they must exist in this compilation for the imports to resolve.
namespace BeldeNor { }
namespace GemsLibrary { }
namespace BrataTia.AGF.Extensions { }
