/*
 * What the background work for the insert form is doing; InsertForm.ChangeStatus shows the
 * matching animation or view.
 */
namespace PInvokeDotNetAddIn.PInvoke
{
	public enum WorkerStatus { NoWorkToDo, LookingUpSearchResults, LookingUpSignatures, Error }
}
