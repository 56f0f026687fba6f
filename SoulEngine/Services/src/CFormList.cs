using System.Collections.Generic;

namespace SoulEngine.Services
{
    /// <summary>
    /// A list of 2D form.
    /// </summary>
    public class CFormList : List<IForm>
    {


    }
}
