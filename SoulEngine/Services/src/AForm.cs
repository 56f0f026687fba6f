namespace SoulEngine.Services
{
    /// <summary>
    /// Definition of a 2D shape.
    /// </summary>
    public abstract class AForm : IForm
    {
        /// <summary>
        /// Every bit is set by default, so a new form matches any collide-with mask until
        /// SetFormType narrows it.
        /// </summary>
        private uint m_ui32FormType = ~(uint)0;

        /// <summary>
        /// Every bit is set by default, so a new form accepts any form type until narrowed. Both
        /// masks must share a bit with the other form's type for a pair to be tested.
        /// </summary>
        private uint m_ui32FormCollideWithType = ~(uint)0;

        /// <summary>
        /// Form owner.
        /// </summary>
        private IOwner m_Owner = null;

        /// <summary>
        /// The form properties.
        /// </summary>
        private uint m_ui32FormProperties = 0;

        /// <summary>
        /// If false, the form is not processed by the engine any more.
        /// </summary>
        private bool m_bAwake = true;

        /// <summary>
        /// Compute the collision between two forms
        /// </summary>
        /// <param name="a_Form">The second form.</param>
        /// <param name="a_Collision">A collision object describing the collision, or null.</param>
        public abstract void ComputeCollision(IForm a_Form, out ICollision a_Collision);

        /// <summary>
        /// Access the form owner.
        /// </summary>
        /// <returns>The form owner, or null.</returns>
        public IOwner GetOwner()
        {
            // May be null; the collision service calls ManageCollision on the owner of every
            // dynamic form, so dynamic forms need an owner.
            return m_Owner;
        }

        /// <summary>
        /// Set the owner of the shape. Callback functions will be directed to this owner.
        /// </summary>
        /// <param name="a_Owner">The shape owner, can be null.</param>
        public void SetOwner(IOwner a_Owner)
        {
            m_Owner = a_Owner;
        }

        /// <summary>
        /// Set the collision type of the shape. User defined.
        /// </summary>
        /// <param name="a_ui32Value">The collision type.</param>
        public void SetFormType(uint a_ui32Value)
        {
            m_ui32FormType = a_ui32Value;
        }

        /// <summary>
        /// Access the collision type of the shape.
        /// </summary>
        /// <returns>The shape collision type.</returns>
        public uint GetFormType()
        {
            return m_ui32FormType;
        }

        /// <summary>
        /// Set the form to collide with
        /// </summary>
        public void SetFormCollideWithType(uint a_ui32Value)
        {
            m_ui32FormCollideWithType = a_ui32Value;
        }

        /// <summary>
        /// Retrieve the form to collide with
        /// </summary>
        public uint GetFormcollideWithType()
        {
            return m_ui32FormCollideWithType;
        }

        /// <summary>
        /// Set the collision properties of the shape. User defined.
        /// </summary>
        /// <param name="a_ui32Value">The collision routine collide.</param>
        public void SetFormProperties(uint a_ui32Value)
        {
            m_ui32FormProperties = a_ui32Value;
        }

        /// <summary>
        /// Get the form properties.
        /// </summary>
        /// <returns>The form properties.</returns>
        public uint GetFormPorperties()
        {
            // The service never reads these properties; they are only stored for the user.
            return m_ui32FormProperties;
        }

        /// <summary>
        /// Check if the form is awake, i.e. if it can be used by the engine.
        /// </summary>
        public bool IsAwake()
        {
            // A sleeping form is skipped both as the tested form and as the candidate it is tested
            // against.
            return m_bAwake;
        }

        /// <summary>
        /// Set the form awake state to true (to be considered by engine)
        /// or false (not taken into consideration by the engine any mroe).
        /// </summary>
        public void SetAwake(bool a_bVal)
        {
            m_bAwake = a_bVal;
        }
    }
}
