// Hover opens the submenus where they belong (the shadow at the submenu's border, the parent's
// active arrow kept while its submenu is open) and leaving closes them; a click posts back (item flag),
// the selection comes back; a click runs the item's code and navigates (MenuTarget.aspx shows the log).
if (!S.getItem('phase')) {
	S.setItem('phase', '1');
	Steps([
		function () { F('_b', 'mouseover'); },
		function () {
			var r = E('_b').getBoundingClientRect(), s = E('-s_b').getBoundingClientRect();
			L('b', Shown('b') + ',' + Math.round(s.top - r.bottom) + ',' + Math.round(s.left - r.left) + ',' + K('_b'));
			r = E('-s_b').querySelector('.' + window[crc + 'L'].ccp + 'ShdRgt').getBoundingClientRect();
			L('shd', Math.round(r.left - s.right) + ',' + Math.round(r.top - s.top));
			F('_b', 'mouseout');
			F('_b2', 'mouseover');
		},
		function () {
			var r = E('_b2').getBoundingClientRect(), s = E('-s_b2').getBoundingClientRect();
			L('b2', Shown('b') + ',' + Shown('b2') + ',' + Math.round(s.left - r.right) + ',' + Math.round(s.top - r.top));
			L('arrow', E('-a_b').src.split('/').pop());
			F('_b2', 'mouseout');
			F('-s_b', 'mouseout');
		},
		function () {
			L('closed', (!Shown('b') && !Shown('b2')) + ',' + E('-a_b').src.split('/').pop());
			F('_a', 'mouseover');
			var t = document.querySelector('.' + window[crc + 'L'].ccp + 'ToolTip');
			L('tip', t.style.display + ',' + t.innerHTML);
			F('_a', 'mouseout');
			F('_b1', 'click');
		}
	]);
} else if (S.getItem('phase') == '1') {
	S.setItem('phase', '2');
	Steps([
		function () {
			L('clicked', document.getElementById('clicked').textContent);
			L('sel', K('_b1'));
			F('_c', 'click');
		}
	]);
}
