// Namespaces that engine files import without using anything from them.
namespace Zennetor.Input { }
namespace Zennetor.Audio { }
namespace Zennetor.Components { }
namespace DynobsApp { }
namespace DynobsApp.Properties { }
