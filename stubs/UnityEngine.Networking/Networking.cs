// Stand-in for Unity's networking namespace (UnityEngine.Networking): only the namespace is used, so one empty placeholder type.
namespace UnityEngine.Networking {
	public static class NetworkingPlaceholder { }
}
