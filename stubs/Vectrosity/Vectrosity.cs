// Stand-in for Vectrosity (line drawing library): only the namespace is used, so one empty placeholder type.
namespace Vectrosity {
	public static class VectrosityPlaceholder { }
}
