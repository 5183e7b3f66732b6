namespace NormeRex.Data.Pmc
{
	/// <summary>
	/// A source container whose matrices hold values of type <typeparamref name="T"/>.
	/// </summary>
	/// <typeparam name="T">The value type of the points.</typeparam>
	public interface IContainer<T> : IContainer
	{
	}
}
