#pragma warning disable 1591

namespace Charting {
    internal class ElementStack<T> {
        private readonly System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();

        public void Push(T item) {
            this.items.Add(item);
        }
        public int Count => this.items.Count;

        public T Pop() {
            if (this.items.Count > 0) {
                T result = this.items[this.items.Count - 1];
                this.items.RemoveAt(this.items.Count - 1);
                return result;
            }
            return default(T);
        }
        public void RemoveAt(int index) {
            this.items.RemoveAt(index);
        }
        public void Remove(T item) {
            if (items.Contains(item)) {
                var _ = this.items.Remove(item);
            }
        }
    }
}
