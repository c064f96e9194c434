// Namespaces that game files import without using anything from them.
namespace Zennetor.Lib { }
namespace Zennetor.Particle { }
namespace Zennetor.Tweeners { }
