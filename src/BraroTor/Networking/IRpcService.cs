/*
 * Contract exposing an integer identifier and invoking a method by name with a StringBlob of
 * parameters.
 */
using static BraroTor.Networking.BinaryBlob;

namespace BraroTor.Networking
{
	public interface IRpcService
	{
		int GetUID();
		void Invoke(string method, StringBlob parameters);
	}

}
