/*
 * Base for menu screens. Subclasses must handle the back and menu buttons. They may also override
 * hooks run at the start and end of transitions to or from a screen, and each hook receives the
 * source and target menu types.
 */
using UnityEngine;

public abstract class MenuBaseBehavior : NorvitiaMonoBehaviour
{
    public abstract void OnBackButtonPressed();
    public abstract void OnMenuButtonPressed();
    public virtual void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to) { }
    public virtual void OnTransitionToEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to) { }
    public virtual void OnTransitionFromStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to) { }
    public virtual void OnTransitionFromEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to) { }
}
