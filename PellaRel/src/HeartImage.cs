/*
 * An image that plays a short grow-and-shrink pulse each time its Source is about to change.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PellaRel
{
    public class HeartImage : Image
    {
        protected override void OnPropertyChanging(string propertyName = null)
        {
            base.OnPropertyChanging(propertyName);
            if (propertyName == SourceProperty.PropertyName)
                Grow();
        }

        /// <summary>
        /// Scales up to 1.4 over 75 ms, then back to 1 over 75 ms: 150 ms in all.
        /// </summary>
        public async Task Grow()
        {
            await this.ScaleTo(1.4, 75);
            await this.ScaleTo(1, 75);
        }
    }
}
