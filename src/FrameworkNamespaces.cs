// Namespaces of the studio's framework that src imports without using a type from them.
namespace BrideFen { }
namespace Bem.FSM { }
namespace RAIL.Flows { }
