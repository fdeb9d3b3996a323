/*
 * Keeps an integer circuit count in Model in step with four mutually exclusive flags, One to Four,
 * the way a group of radio buttons would bind to them. A change to Model sets the matching flag
 * and clears the rest. Checking a flag clears the others and writes its count back into Model. The
 * _skipChange field stops the property changes made during one such sync from starting another,
 * and the four Enabled flags are stored and notified but take no part in that sync.
 */
using LorsaRa.Common.MVVM;

namespace AlvoNor.Core
{
    public class NumberOfCircuitsViewModel : SimpleViewModelBase<int>
    {
        private bool _one;
        private bool _two;
        private bool _three;
        private bool _four;

        private bool _oneEnabled;
        private bool _twoEnabled;
        private bool _threeEnabled;
        private bool _fourEnabled;

        /// <summary>
        /// Set while this class writes flags or Model itself; any change handled during that time
        /// only reaches the base handler.
        /// </summary>
        private bool _skipChange;

        /// <summary>
        /// One starts checked to agree with the value 1 passed to the base, and every option starts
        /// enabled.
        /// </summary>
        public NumberOfCircuitsViewModel() : base(1)
        {
            _one = true;
            _oneEnabled = _twoEnabled = _threeEnabled = _fourEnabled = true;
        }

        public bool One
        {
            get { return _one; }
            set { SetValue(nameof(One), _one != value, value, ref _one, true); }
        }
        public bool OneEnabled
        {
            get { return _oneEnabled; }
            set { SetValue(nameof(OneEnabled), _oneEnabled != value, value, ref _oneEnabled, true); }
        }

        public bool Two
        {
            get { return _two; }
            set { SetValue(nameof(Two), _two != value, value, ref _two, true); }
        }
        public bool TwoEnabled
        {
            get { return _twoEnabled; }
            set { SetValue(nameof(TwoEnabled), _twoEnabled != value, value, ref _twoEnabled, true); }
        }

        public bool Three
        {
            get { return _three; }
            set { SetValue(nameof(Three), _three != value, value, ref _three, true); }
        }
        public bool ThreeEnabled
        {
            get { return _threeEnabled; }
            set { SetValue(nameof(ThreeEnabled), _threeEnabled != value, value, ref _threeEnabled, true); }
        }

        public bool Four
        {
            get { return _four; }
            set { SetValue(nameof(Four), _four != value, value, ref _four, true); }
        }
        public bool FourEnabled
        {
            get { return _fourEnabled; }
            set { SetValue(nameof(FourEnabled), _fourEnabled != value, value, ref _fourEnabled, true); }
        }

        protected override void InitCommands()
        {
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            // The base handler runs first and unconditionally, so notifications still go out for
            // changes made while _skipChange is set.
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            if (_skipChange)
            {
                return;
            }

            if (propertyName == nameof(Model))
            {
                // Raising the guard before setting the flags keeps their own change handling from
                // writing Model again.
                _skipChange = true;

                // Any count outside 1 to 4, such as 0 or 5, falls to the last branch and clears
                // all four flags.
                if (Model == 1)
                {
                    One = true; Two = Three = Four = false;
                }
                else if (Model == 2)
                {
                    Two = true; One = Three = Four = false;
                }
                else if (Model == 3)
                {
                    Three = true; One = Two = Four = false;
                }
                else if (Model == 4)
                {
                    Four = true; One = Two = Three = false;
                }
                else { One = Two = Three = Four = false; }

                // Lowered here so that later changes to a flag are handled again.
                _skipChange = false;
            }

            // Selecting one flag clears the other three and writes the matching count into Model;
            // a flag cleared on its own (a radio button losing its check) changes nothing.
            if (propertyName == nameof(One))
            {
                _skipChange = true;

                // Model is set last, after the other flags are cleared; any change handling it
                // causes returns early under the guard.
                if (One) { Two = false; Three = false; Four = false; Model = 1; }

                _skipChange = false;
            }
            else if (propertyName == nameof(Two))
            {
                _skipChange = true;

                if (Two) { One = false; Three = false; Four = false; Model = 2; }

                _skipChange = false;
            }
            else if (propertyName == nameof(Three))
            {
                _skipChange = true;

                if (Three) { One = false; Two = false; Four = false; Model = 3; }

                _skipChange = false;
            }
            else if (propertyName == nameof(Four))
            {
                _skipChange = true;

                if (Four) { One = false; Two = false; Three = false; Model = 4; }

                _skipChange = false;
            }
        }
    }
}
