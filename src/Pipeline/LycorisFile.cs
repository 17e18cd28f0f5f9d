/*
 * Declares a public class in the pipeline namespace with no members.
 */
namespace Lycoris.Pipeline;

public class LycorisFile
{
}
