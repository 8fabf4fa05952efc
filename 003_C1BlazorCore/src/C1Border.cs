using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Core
{
    [C1.CodeGeneration.C1Control(CheckLicense = false)]
    public class C1Border : C1View, IDependencyObject
    {
        
        protected virtual void OnBorderAlignmentChanged()
        {
        }
        #region IDependencyObject
        private bool IsUIInitialized { get; set; }

        public C1Border()
        {
            InitializeModel();
        }

        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
            {
                IsUIInitialized = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (IsUIInitialized)
                    {
                        IsUIInitialized = false;
                    }

                    FinalizeModel();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeModel()
        {
        }

        private void FinalizeModel()
        {
        }

        private void SetValue(DependencyProperty dp, object value)
        {
            dp.SetValue(this, value, true);
        }

        private object GetValue(DependencyProperty dp)
        {
            return dp.GetValue(this);
        }

        private void ClearValue(DependencyProperty dp)
        {
            dp.ClearValue(this);
        }
        #endregion
    }
}
