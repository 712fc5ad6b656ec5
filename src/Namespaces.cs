// Namespaces that src/ imports and that hold nothing the game uses.
namespace Game.Commands { }
namespace Game.Cards { }
namespace Events { }
namespace Multiplayer { }
namespace Talsarex { }
namespace Loader { }
namespace IxbeVo.Audio { }
