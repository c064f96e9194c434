// Stand-in for XNA 4.0's content pipeline namespace, which some engine files import but use
// nothing from.
namespace Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate
{
}
