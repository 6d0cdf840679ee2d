using UnityEngine;

namespace BusSimulator.Menu
{
    /// <summary>
    /// One screen of the title menus, opened and closed by its MenusHolder (Holder). Show and Hide
    /// activate and deactivate the screen; subclasses add to them. Finish closes the screen and goes
    /// back to the one it was opened from.
    /// </summary>
    public class MenuController : MonoBehaviour
    {
        [SerializeField] private string menuId;

        public MenusHolder Holder { get; set; }

        public string MenuId
        {
            get { return menuId; }
            set { menuId = value; }
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Finish()
        {
            Holder.Goback();
        }
    }
}
