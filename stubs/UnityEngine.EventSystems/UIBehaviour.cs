// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour, the base of the UI components.
// OnEnable/OnDisable are protected virtual so that UI classes can extend them; the engine finds
// them by name like any other lifecycle method.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }

		/// <summary>True while the component is enabled and its object active in the hierarchy.</summary>
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}
}
