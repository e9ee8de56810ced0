/*
 * Contract for a footer of input actions with label keys and default text. Elements are added or
 * removed singly or as FooterElement lists, and the footer exposes a Height and an UpdateFooter
 * call.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI {

	public interface IInputFooter {
        void AddFooterElement(InputAction action, string locaKey, string defaultText);
        void RemoveFooterElement(InputAction action, string locaKey);
        void AddFooterElements(List<FooterElement> elements);
        void RemoveFooterElements(List<FooterElement> elements);

		float Height { get; }
		void UpdateFooter();
	}

}
