// Stand-in for the pathfinding library, an engine asset: only the type the game code names. With no
// navmesh, the controller's path is the straight way to its destination.
namespace Pathfinding
{
	public class Path
	{
	}
}

namespace Pathfinding.RVO
{
}

namespace Pathfinding.Util
{
}
