using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Template;
using Quasar.Meshes.Text;

namespace ZombieFootball.Template
{
	/// <summary>
	/// A menu button item that sets an associated selector instance.
	/// Also, changes the displayed text according to the state of the selector.
	/// </summary>
	public class MenuSelectorItem : MenuButtonItem
	{
		private Quasar.GUI.Controls.GroupControls.Selector selector;

		/// <summary>
		/// Constructs a new instance of a menu selector item wich provides visual changes when its associated selector changes.
		/// </summary>
		/// <param name="selector">The selector to associate with this menu item.</param>
		public MenuSelectorItem(Selector selector)
			: base(selector)
		{
			// Dispose removes this handler, so the selector stops calling back into a disposed
			// item.
			selector.OnChange += OnChange;

			this.selector = selector;
		}

		/// <summary>
		/// Fired when the associated selector value changes.
		/// </summary>
		/// <param name="selectorChanged">The selector which state has changed.</param>
		/// <param name="selection">Newly selected option number.</param>
		/// <param name="value">Newly selected option value.</param>
		private void OnChange(Selector selectorChanged, int selection, string value)
		{
			GameTemplate.SelectorAudio.Start();
		}

		/// <summary>
		/// Pressing the item plays the same sound as a value change.
		/// </summary>
		protected override void OnInteraction(Button buttonPressed, PlayerIndex whoPressed)
		{
			GameTemplate.SelectorAudio.Start();
		}

		/// <summary>
		/// Updates this item.
		/// </summary>
		protected override void DoUpdate()
		{
			// The text is rebuilt every update from the selector state. Arrows appear only on the
			// sides where moving is possible, e.g. "Antialias:<ON" at the last option.
			base.DoUpdate();

			// update the visual text
			this.text.Text = selector.Text + ":" + (selector.CanSelectPrevious ? "<" : " ") + selector.CurrentOptionValue + (selector.CanSelectNext ? ">" : "");
		}

		public override void Dispose()
		{
			// After the first Dispose the field is null, so a second call skips the unsubscribe.
			if (selector != null)
			{
				selector.OnChange -= OnChange;
			}

			selector = null;

			base.Dispose();
		}
	}
}
