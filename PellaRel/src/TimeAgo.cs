/*
 * Lists elapsed-time units from Now through Days; a default TimeAgo value is Now.
 */
namespace PellaRel
{
	public enum TimeAgo
	{
		Now,
		Seconds,
		Minutes,
		Hours,
		Days
	}
}
