// The stand-alone script of a BuilderMode menu draws it into a page without the control. Built
// vertical (the bar's separator is a line across), with SubMenusOpen OnMouseClick and
// SubmenusHideOnItemClick: a hover opens nothing, a click on the parent opens its submenu (and does
// not hide it at once as an item click).
PutMenu_m('/Menu', 'dest');
Steps([
	function () {
		var r = E('_spr2').firstChild.getBoundingClientRect();
		L('sep', r.width > r.height);
		F('_b', 'mouseover');
	},
	function () {
		L('over', Shown('b'));
		F('_b', 'click');
	},
	function () {
		L('b', Shown('b') + ',' + K('_b') + ',' + E('_b1').textContent);
		Done();
	}
]);
