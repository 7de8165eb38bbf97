namespace Microsoft.Win32
{
	// The Win32 pipe access mode; its value is System.IO.Pipes.PipeDirection's InOut.
	public enum PipeDirection
	{
		PIPE_ACCESS_DUPLEX = 3
	}
}
