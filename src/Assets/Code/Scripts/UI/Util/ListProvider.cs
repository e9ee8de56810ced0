/*
 * UpdateData replaces the stored items and reuses widgets by index, creating missing ones from the
 * config's prefab under its layout group and running init once on each new widget. It then
 * activates each widget, runs update with its item, and destroys widgets beyond the item count.
 * UpdateSingleData refreshes the widget of one existing item, and enumeration walks the stored
 * items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util
{
    // Keeps one widget per data item under the layout group of a list, in the order of the data.
    public class ListProvider<TData, TWidget> : IEnumerable<TData> where TWidget : Component
    {
        private readonly ListConfig _config;
        private readonly Action<TWidget, TData> _update;
        private readonly Action<TWidget> _init;

        private readonly List<TData> _data = new List<TData>();
        private readonly List<TWidget> _widgets = new List<TWidget>();

        public ListProvider(ListConfig config, Action<TWidget, TData> update, Action<TWidget> init)
        {
            _config = config;
            _update = update;
            _init = init;
        }

        public void UpdateData(IEnumerable<TData> data)
        {
            _data.Clear();
            _data.AddRange(data);

            for (int i = 0; i < _data.Count; i++)
            {
                TWidget widget;
                if (i < _widgets.Count)
                {
                    widget = _widgets[i];
                }
                else
                {
                    widget = CreateWidget();
                    _widgets.Add(widget);
                }

                widget.gameObject.SetActive(true);
                // Moving each widget last in data order makes the sibling order match the data:
                // items A, B, C end as the last three children in that order.
                widget.transform.SetAsLastSibling();
                if (_update != null)
                {
                    _update(widget, _data[i]);
                }
            }

            // Runs backwards so RemoveAt leaves the lower indices intact: 5 widgets and 3 items
            // remove index 4, then index 3.
            for (int i = _widgets.Count - 1; i >= _data.Count; i--)
            {
                var widget = _widgets[i];
                _widgets.RemoveAt(i);
                // Deactivated first because Destroy takes effect only at the end of the frame, so
                // the layout drops the widget now.
                widget.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(widget.gameObject);
            }
        }

        public void UpdateSingleData(TData data)
        {
            // Found by equality: with duplicates, only the first entry and its widget are
            // refreshed, and an unknown item does nothing.
            int index = _data.IndexOf(data);
            if (index < 0)
            {
                return;
            }

            _data[index] = data;
            if (_update != null)
            {
                _update(_widgets[index], data);
            }
        }

        private TWidget CreateWidget()
        {
            var go = UnityEngine.Object.Instantiate(_config.Prefab);
            go.transform.SetParent(_config.LayoutGroup.transform, false);
            var widget = go.GetComponent<TWidget>();
            if (_init != null)
            {
                _init(widget);
            }
            return widget;
        }

        public IEnumerator<TData> GetEnumerator()
        {
            return _data.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
