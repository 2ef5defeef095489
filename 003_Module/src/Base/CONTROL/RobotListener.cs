/*
 * Event machine for robot events; it adds nothing to BaseEventMachine.
 */
using Base.TOOL;
namespace Base.CONTROL
{
	public class RobotListener : BaseEventMachine
	{
	}
}
