/*
 * Requires every implementing model to expose a settable string Id.
 */
namespace PellaRel
{
	public interface IModel
	{
		string Id { get; set; }
	}
}
