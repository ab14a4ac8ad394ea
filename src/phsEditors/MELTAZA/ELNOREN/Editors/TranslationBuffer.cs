/*
 * Hands out translated strings by numeric key through an ITranslation, and raises
 * RefreshTranslation when TranslateBuffer is called so subscribers can fetch their texts again;
 * TemporaryTranslation.translate always returns false and leaves the string unchanged.
 */
using System.Windows.Forms;


namespace MELTAZA.ELNOREN.Editors
{
	internal class TemporaryTranslation {
		public static bool translate ( int nCode, ref string str) {
			return false;
		}
	}
	public class TranslationBuffer {
		public TranslationBuffer(ITranslation ITrans){
			_ITrans = ITrans;
		}
		public delegate void RefreshTranslationHandle ();
		public event RefreshTranslationHandle RefreshTranslation;
		private ITranslation _ITrans;
		private void OnRefreshTranslation () {
			if (RefreshTranslation != null) RefreshTranslation ();
		}
		// call this when the language may have changed 
		public void TranslateBuffer () {
			OnRefreshTranslation();
		}
		// translate a translation key 
		public string translate (int nCode) {
			// With no ITranslation, the key itself comes back in brackets, so 42 gives "[42]".
			if (_ITrans != null)
				return _ITrans.translate (nCode);
			else
				return "["+nCode.ToString()+"]";
		}

	}
}
