// Stand-in for UnityEngine.Events.UnityEvent<T0>: the listeners a scene wires (its persistent calls), called in order.
namespace UnityEngine.Events
{
    public abstract class UnityEvent<T0>
    {
        UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call)
        {
            calls += call;
        }

        public void Invoke(T0 arg0)
        {
            if (calls != null) calls(arg0);
        }
    }
}
