// LoadOnDemand: the first hover fetches the submenu by the GetSubM callback; a click with a target
// opens the item's page there.
Steps([
	function () {
		L('before', E('-s_b') == null);
		F('_b', 'mouseover');
	},
	function () {
		L('b', Shown('b') + ',' + (E('_b1') != null) + ',' + E('_b2').getAttribute('data-s'));
		F('_b', 'mouseout');
		F('_b2', 'mouseover');
	},
	function () {
		L('b2', Shown('b2') + ',' + (E('_b21') != null));
		F('_b21', 'click');
	},
	function () {
		L('frame', frames['fr'].location.pathname + frames['fr'].location.search);
		Done();
	}
]);
